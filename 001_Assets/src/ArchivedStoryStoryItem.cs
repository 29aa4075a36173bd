/*
 * Fills one archived-story row from an API response: title, wrapped summary, and a button that
 * passes this row to the caller's callback. When the response names an unlock item, the row also
 * shows that item's sprite, a count and a lock marker.
 */
using System.Collections.Generic;
using UnityEngine;

public class ArchivedStoryStoryItem : MonoBehaviour {
	[SerializeField] UILabel titleLabel;
	[SerializeField] UILabel summaryLabel;
	[SerializeField] UI2DSprite itemSprite;
	[SerializeField]UILabel countLabel;
	[SerializeField]UISprite lockSprite;
	[SerializeField]UIButton button;

	public API.ArchivedStoryResponse Response{ get; private set; }
	public int StoryId {
		get { return Response.StoryId; }
	}
	public int StageId{ 
		get { return Response.StageId; }
	}

	public bool IsLocked{ 
		// A story is locked exactly when the response carries an unlock item; that item supplies
		// the icon and the count shown below.
		get { return Response.UnlockItem != null; }
	}

	public void Prepare( API.ArchivedStoryResponse _response , System.Action<ArchivedStoryStoryItem> action )
	{
		Response = _response;

		titleLabel.text = Response.Title;
		summaryLabel.text = Response.Summary;
		UILabelTool.Wrap (summaryLabel);
		button.SetOnClick( () => action.Invoke(this) );
		// The lock objects are hidden first so a reused row loses any earlier locked look; only
		// the locked branch shows them again.
		ChangeLockObjectsStatus (false);

		if (IsLocked) {
			var dict = new Dictionary<string, object> ();
			var sprite = Item.FindSprite ((ItemType)Response.UnlockItem.Item.TypeId, Response.UnlockItem.Item.ChildMasterId, dict);
			ChangeLockObjectsStatus (IsLocked);

			countLabel.text = string.Format ("× {0}" , Response.UnlockItem.Count);
			itemSprite.sprite2D = sprite;
		}
	}

	private void ChangeLockObjectsStatus(bool flg  ){
		itemSprite.gameObject.SetActive (flg);
		countLabel.gameObject.SetActive (flg);
		lockSprite.gameObject.SetActive (flg);
	}
}
