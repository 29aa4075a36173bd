/*
 * Fills one friend-application row from a player-information response and exposes the row's
 * button. Prepare builds a PlayerInformation, keeps it in Information, and writes the name, rank,
 * leader-unit icon, level and awake text into the serialized widgets. SetOnClick passes the row
 * itself to the caller's handler, and SetEnable shows or hides the button.
 */
using UnityEngine;

public class FriendApplicationItem : MonoBehaviour
{
	[SerializeField]
	private UILabel userLevelLabel;

	[SerializeField]
	private UILabel userNameLabel;

	[SerializeField]
	private UI2DSprite unitIconSprite;

	[SerializeField]
	private UILabel unitLevelLabel;

	[SerializeField]
	private UILabel unitAwakeLabel;

	[SerializeField]
	private UIButton applicationButton;

	[SerializeField]
	private PlayerTitleItem playerTitleItem;

	public PlayerInformation Information { get; private set; }

	/// <summary>
	/// Information is replaced on every call, so a click handler reading it through the row it
	/// receives sees the latest response.
	/// </summary>
	public void Prepare(API.PlayerInformationResponse response)
	{
		Information = new PlayerInformation(response);
		userNameLabel.text = Information.Name;
		userLevelLabel.text = Information.Rank.ToString();
		unitIconSprite.sprite2D = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite(Information.LeaderUnit.IconPath);
		unitLevelLabel.text = Information.LeaderUnit.LevelText;
		global::Unit.SetAwakeLabel(Information.LeaderUnit, unitAwakeLabel);
		playerTitleItem.Prepare(new Degree(response.Degree));
	}

	public void SetOnClick(System.Action<FriendApplicationItem> onClick)
	{
		applicationButton.SetOnClick(delegate
		{
			onClick(this);
		});
	}

	public void SetEnable(bool enable)
	{
		((Component)applicationButton).gameObject.SetActive(enable);
	}

	/// <summary>
	/// Unity calls Reset in the editor when the component is added or reset; this wires widgets by
	/// child paths under FriendStatus, UnitListItem and OK, and playerTitleItem is not set here.
	/// </summary>
	private void Reset()
	{
		Transform transform = ((Component)this).transform.Find("FriendStatus");
		userNameLabel = transform.FindComponent<UILabel>("Name");
		userLevelLabel = transform.FindComponent<UILabel>("Rank/Number");
		Transform transform2 = ((Component)this).transform.Find("UnitListItem");
		unitIconSprite = transform2.FindComponent<UI2DSprite>("icon");
		unitLevelLabel = transform2.FindComponent<UILabel>("label");
		unitAwakeLabel = transform2.FindComponent<UILabel>("Awake");
		applicationButton = ((Component)this).transform.FindComponent<UIButton>("OK");
	}
}
