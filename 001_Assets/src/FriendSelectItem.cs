/*
 * Fills one helper row with a companion's name, rank, unit icon, level, awakening label, thumbnail
 * label and optional title, and decides which point badge to show. Prepare first resolves every
 * child widget by path under the "Friend" node, so it must run before SetOnClick or any field is
 * read. It then fills the status and the title from the companion and the quest.
 */
using UnityEngine;


public class FriendSelectItem : MonoBehaviour {
	public UIButton friendButton;
	public UILabel friendRankLabel;
	public UILabel friendNameLabel;
	public GameObject guestPointObject;
	public GameObject friendPointObject;
	public UIButton unitListItemButton;
	public LongTapDetailComponent longTapComponent;
	public UILabel unitListItemFriendLabel;
	public UI2DSprite iconSprite;
	public UILabel iconLabel;
	public UILabel awakeLabel;


	public void Prepare(Companion companion, API.QuestMasterDataResponse quest) {
		var friendTransform = transform.Find("Friend");

		friendButton = friendTransform.GetComponent<UIButton>();
		friendNameLabel = friendTransform.Find("FriendStatus/Name").GetComponent<UILabel>();
		friendRankLabel = friendTransform.Find("FriendStatus/Rank/Number").GetComponent<UILabel>();
		guestPointObject = friendTransform.Find("VenturerPt").gameObject;
		friendPointObject = friendTransform.Find("FriendPt").gameObject;

		var listTransform = friendTransform.Find("UnitListItem");

		unitListItemButton = listTransform.GetComponent<UIButton>();
		longTapComponent = listTransform.GetComponent<LongTapDetailComponent>();
		unitListItemFriendLabel = listTransform.Find("labelFriend").GetComponent<UILabel>();
		iconSprite = listTransform.Find("icon").GetComponent<UI2DSprite>();
		iconLabel = listTransform.Find("label").GetComponent<UILabel>();
		awakeLabel = listTransform.Find("Awake").GetComponent<UILabel>();
		var titleItem = friendTransform.FindComponent<PlayerTitleItem>("PlayerTitleItem");

		PrepareCompanionStatus(companion, quest);
		PrepareDegree(titleItem, companion);
	}


	private void PrepareCompanionStatus(Companion companion, API.QuestMasterDataResponse quest) {
		friendNameLabel.text = companion.Name;
		friendRankLabel.text = companion.Rank.ToString();

		iconSprite.sprite2D = ResourceService.Instance.LoadSprite(companion.HelperUnit.IconPath);
		iconLabel.text = string.Format("Lv. {0}", companion.HelperUnit.Level);

		Unit.SetAwakeLabel(companion.HelperUnit, awakeLabel);

		unitListItemFriendLabel.text = companion.ThumbnailLabel;
		unitListItemFriendLabel.gradientTop = companion.LabelGradientTop;
		unitListItemFriendLabel.gradientBottom = companion.LabelGradientBottom;

		// A unit at the helper's own level is generated, so the long-tap detail shows the same
		// level as the icon label.
		var unit = companion.GenerateHelperUnit(companion.HelperUnit.Level);

		longTapComponent.Prepare(unit);

		// A quest with zero or negative cost hides both point badges, whether or not the companion
		// is a friend.
		if (quest.Cost <= 0) {
			guestPointObject.SetActive(false);
			friendPointObject.SetActive(false);
			
			return;
		}

		if (companion.IsFriend) {
			// The friend point badge shows only if this friend was not helped since midnight
			// today; for example, a friend helped yesterday evening gives used false, so the badge
			// is visible.
			var used = companion.HelpedAt >= System.DateTime.Today;
			guestPointObject.SetActive(false);
			friendPointObject.SetActive(!used);
		}
		else {
			// When the quest has a positive cost, a non-friend companion shows the guest point
			// badge and never the friend one.
			guestPointObject.SetActive(true);
			friendPointObject.SetActive(false);
		}
	}


	private void PrepareDegree(PlayerTitleItem playerTitleItem, Companion companion) {
		// The title is shown only for non-NPC companions that carry a degree; otherwise its object
		// is hidden and Prepare is not called on it.
		var isActive = !companion.IsNPC && companion.Degree != null;

		playerTitleItem.gameObject.SetActive(isActive);

		if (isActive) {
			playerTitleItem.Prepare(companion.Degree);
		}
	}

	
	public void SetOnClick(System.Action action) {
		unitListItemButton.SetOnClick(action);
		unitListItemButton.GetComponent<SoundEffectComponent>().AddMissingEvent();
	}

}
