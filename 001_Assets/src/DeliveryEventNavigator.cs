/*
 * Fills the top page's navigator panel from the context. It takes the navigator entry for the TOP
 * page type, shows its text, loads its body image and the face sprite chosen by FaceId, and places
 * the face using that image's position model.
 */
using UniRx;
using UnityEngine;

public class DeliveryEventNavigator : MonoBehaviour
{
	/// <summary>Navi image sprite.</summary>
	[SerializeField]
	private UI2DSprite naviImageSprite;

	/// <summary>Navi face sprite.</summary>
	[SerializeField]
	private UI2DSprite naviFaceSprite;

	/// <summary>Navi text label.</summary>
	[SerializeField]
	private UILabel naviTextLabel;

	/// <summary>Prepare the specified context.</summary>
	public void Prepare(EventContext context)
	{
		var navigator = context.DeliverySummary.SampleNavigator(DeliveryEvent.DeliveryEventSummary.Navigator.PageType.TOP);
		this.naviTextLabel.text = navigator.Text;
		this.naviImageSprite.sprite2D = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite(AssetPath.StoryImagePath(navigator.ImageId));
		this.naviFaceSprite.sprite2D = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite(AssetPath.StoryFacePath(navigator.ImageId), navigator.FaceId);

		// The face offset comes from the per-image position model so the face lines up with the
		// body image. MakePixelPerfect then sizes the sprite.
		var modelPositionData = SingletonMonoBehaviour<ResourceService>.Instance.LoadScriptableObject<Story.CharacterPositionModel>(AssetPath.ImagePositionModelPath(navigator.ImageId));
		naviFaceSprite.transform.localPosition = modelPositionData.positionData.facePosition;
		naviFaceSprite.MakePixelPerfect();

	}
}
