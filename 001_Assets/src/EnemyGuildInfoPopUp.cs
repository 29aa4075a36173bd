/*
 * Shows an enemy guild's summary in a reusable popup. The data comes from the GuildBattleField
 * passed to Open: name, rank with rating, master, member count against capacity, games, wins, the
 * master's leader unit and a realm emblem. PrepareOnce calls SetInfo, so the field must be
 * assigned before it runs; on later openings, Open refills the labels itself. The detail button
 * requests the guild's full data and replaces the current page with a guild detail page.
 */
using System;
using UnityEngine;
using API;
using UniRx;
using UniRx.Triggers;

public class EnemyGuildInfoPopUp : PopupComponent
{
	protected GuildBattleField editGuildBatleField;

	/// <summary>
	/// 開く
	/// </summary>
	public Promises.Promise Open(GuildBattleField editGuildBatleField)
	{
		// Assigned first because both SetInfo call sites read it.
		this.editGuildBatleField = editGuildBatleField;
		// Once prepared, the labels are refreshed here from the newly assigned field before the
		// popup is shown.
		if (this.isPrepared)
		{
			this.SetInfo(this.transform.Find("PopUp"));
		}
		return this.Open();
	}

	protected override void PrepareOnce()
	{
		var popupTransform = this.transform.Find("PopUp");

		// Tapping the "Center" area closes the popup, and the "Button" child opens the guild
		// detail.
		var popup = popupTransform.Find("Center").GetComponent<UIButton>();
		var detail = popupTransform.Find("Button").GetComponent<UIButton>();
		this.SetInfo(popupTransform);

		popup.OnClickAsObservable().Subscribe(_ =>
		{
			this.Close();
		});

		detail.OnClickAsObservable().Subscribe(_ =>
		{
			this.GoToGuildDetail();
		});
	}

	private void SetInfo(Transform popupTransform)
	{
		var guildName= popupTransform.Find("Name/Label").GetComponent<UILabel>();
		var rank= popupTransform.Find("Rank/Value/Label").GetComponent<UILabel>();
		var master = popupTransform.Find("Master/Value/Label").GetComponent<UILabel>();
		var member = popupTransform.Find("Member/Value/Label").GetComponent<UILabel>();
		var totalGames = popupTransform.Find("TotalGames/Value/Label").GetComponent<UILabel>();
		var winGames = popupTransform.Find("WinGames/Value/Label").GetComponent<UILabel>();

		guildName.text = this.editGuildBatleField.EnemyGuild.Name;
		rank.text = string.Format("{0} ({1})", this.editGuildBatleField.EnemyGuild.RankName, this.editGuildBatleField.EnemyGuild.Rating);
		master.text = this.editGuildBatleField.EnemyGuild.Master.Name;
		member.text = string.Format("{0} ／ {1}", this.editGuildBatleField.EnemyGuild.MembersCount, Guild.CAPACITY);
		totalGames.text = string.Format("{0}", this.editGuildBatleField.EnemyGameCount);
		var win = string.Format("{0}", this.editGuildBatleField.EnemyWinCount);
		// The streak suffix is added only from two consecutive wins upward. For example,
		// EnemyWinCount 5 with a streak of 3 shows "5 (3連勝中)", while a streak of 1 shows just "5".
		if (this.editGuildBatleField.EnemyGuild.CurrentSuccessiveWinCount >= 2)
		{
			win += string.Format(" ({0}連勝中)", this.editGuildBatleField.EnemyGuild.CurrentSuccessiveWinCount);
		}
		winGames.text = win;

		// 部隊長ユニットをセット
		Unit unit = this.editGuildBatleField.EnemyGuild.Master.LeaderUnit;
		var listitem = popupTransform.Find("UnitListItem");
		var icon = listitem.Find("icon");
		icon.GetComponent<UI2DSprite>().sprite2D = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite(unit.IconPath);
		var longtap = listitem.GetComponent<LongTapDetailComponent>();
		longtap.Prepare(unit);
		var level = listitem.Find("label").GetComponent<UILabel>();
		level.text = unit.LevelText;
		var awake = listitem.Find("Awake").GetComponent<UILabel>();
		Unit.SetAwakeLabel(unit, awake);

		// The emblem lookup runs inside Done, so GuildListItem.RealmEmblemSprite is called only
		// after the queued realm icon resource has been fetched.
		SingletonMonoBehaviour<ResourceService>.Instance.WillFetch("sprites/common/realmicon");
		SingletonMonoBehaviour<ResourceService>.Instance.Fetch().Done(() =>
		{
			var realmicon = popupTransform.Find("BG/Emblem").GetComponent<UI2DSprite>();
			realmicon.sprite2D = GuildListItem.RealmEmblemSprite(this.editGuildBatleField.EnemyGuild.RealmId);
		});
	}

	/// <summary>
	/// ギルド詳細へ
	/// </summary>
	private void GoToGuildDetail()
	{
		GuildDetailRequest request = new GuildDetailRequest();
		request.Id = this.editGuildBatleField.EnemyGuild.Id;

		// On success the current page is pushed onto Page.stack before its Teardown, and a
		// GuildDetailPage is built under L2 with a zero anchor and prepared from the response. The
		// popup closes only on success; a failed request leaves it open and does nothing.
		Requester.StartWith(request).Done((res) =>
		{
			var guildRes = res as GuildDetailResponse;
			var guild = new Guild(guildRes.Guild);

			// 現在のページを保存
			Page.stack.Push(Page.current);
			Page.current.Teardown();

			var namePanelAnchor = new Page.Anchor(0, 0, 0, 0);

			var namePage = Page.PreparePrefab("Realm/Prefabs", "GuildDetailPanel", Page.manager.L2Object, namePanelAnchor);
			var page = namePage.GetComponent<GuildDetailPage>();
			page.Prepare(guild);
			this.Close();
		}).Fail(e =>
		{
		});
	}
}
