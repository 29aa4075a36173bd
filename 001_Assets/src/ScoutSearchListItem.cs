/*
 * Fills one scout search result row from a PlayerDetail. It shows the name, rank, realm, time
 * since last login, the leader unit's icon, level and awakening, and the player's title. Tapping
 * the row opens PlayerInformationPage with callbacks into the parent ScoutSearchListPage. A detail
 * update is forwarded to UpdatePlayer. A completed scout removes the player, tears down the info
 * page and re-prepares the page popped from the stack. The click subscription is disposed when the
 * parent page slides out.
 */
using System;
using UniRx;
using UnityEngine;

public class ScoutSearchListItem : MonoBehaviour
{
	public ScoutSearchListItem() : base()
    {
    }

	public void Prepare(ScoutSearchListPage parentPage, PlayerDetail detail)
	{
		Transform scoutTransform = base.transform.Find("Scout");
		Transform transform = scoutTransform.Find("ScoutStatus");
		// ScoutStatus is switched on here because the row depends on it being visible.
		transform.gameObject.SetActive(true);
		transform.Find("Name").GetComponent<UILabel>().text = detail.PlayerInformation.Name;
		transform.Find("Rank/Number").GetComponent<UILabel>().text = detail.PlayerInformation.Rank.ToString();
		transform.Find("Realm/Name").GetComponent<UILabel>().text = Guild.RealmDisplayStringMap[detail.PlayerInformation.Realm];
		string text = TimeTools.TimeAgoInWords(detail.PlayerInformation.LoggedAt);
		transform.Find("Login/Number").GetComponent<UILabel>().text = text;
		Unit leaderUnit = detail.PlayerInformation.LeaderUnit;
		Transform unitListItemTransform = scoutTransform.Find("UnitListItem");
		Transform iconTransform = unitListItemTransform.Find("icon");
		iconTransform.GetComponent<UI2DSprite>().sprite2D = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite(leaderUnit.IconPath);
		LongTapDetailComponent longTapDetail = unitListItemTransform.GetComponent<LongTapDetailComponent>();
		longTapDetail.Prepare(leaderUnit, false);
		UILabel levelLabel = unitListItemTransform.Find("label").GetComponent<UILabel>();
		levelLabel.text = leaderUnit.LevelText;
		UILabel awakeLabel = unitListItemTransform.Find("Awake").GetComponent<UILabel>();
		Unit.SetAwakeLabel(leaderUnit, awakeLabel);
		PlayerTitleItem playerTitleItem = scoutTransform.FindComponent<PlayerTitleItem>("PlayerTitleItem");
		playerTitleItem.Prepare(detail.PlayerInformation.Degree);
		UIButton button = scoutTransform.GetComponent<UIButton>();
		button.OnClickAsObservable().Subscribe(_ =>
		{
			Page.GoToNextPage<PlayerInformationPage>("OtherMenu/Prefabs/Friend", "PlayerInformationPanel").Subscribe(delegate(PlayerInformationPage page)
			{
				page.PlayerDetailUpdateCallback = delegate(PlayerDetail newDetail)
				{
					parentPage.UpdatePlayer(newDetail);
				};
				page.ScoutCallback = delegate
				{
					parentPage.RemovePlayer(detail);
					page.Teardown();
					var current = Page.stack.Pop();
					current.Prepare();
				};
				// Unity's overloaded != treats a destroyed object as null, so this passes whether
				// the row component still exists.
				page.Prepare(detail, this != null);
			});
		}).DisposeWhenSlideOutAll(parentPage);
	}
}
