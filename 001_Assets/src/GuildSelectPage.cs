/*
 * Guild hub page offering create, search, invitation-list and request-list actions. Each action
 * either opens a popup, or pushes this page onto Page.stack, tears it down and prepares another
 * page. Prepare loads asset bundles, then caches button, label and overlay references, registers
 * the sliding part, sets each button's state from the player's rank and CanJoinGuild, and starts a
 * badge timer. That order matters because each later step reads what the earlier ones stored. The
 * timer lives in eventResources, which Teardown and OnDestroy dispose.
 */
using System;
using System.Collections.Generic;
using UniLinq;
using API;
using UnityEngine;
using UniRx;

/// <summary>
/// ギルド選択ページ
/// </summary>
public class GuildSelectPage : Page
{
	/// <summary>
	/// イベントリソース
	/// </summary>
	private CompositeDisposable eventResources;

	/// <summary>
	/// ギルド作成ボタン
	/// </summary>
	private UIButton createGuildButton;

	/// <summary>
	/// ギルド作成ボタンオーバーレイ
	/// </summary>
	private UISprite createGuildOverlay;

	/// <summary>
	/// ギルド作成テキスト
	/// </summary>
	private UILabel createGuildLabel;

	/// <summary>
	/// ギルド捜索ボタン
	/// </summary>
	private UIButton searchGuildButton;

	/// <summary>
	/// ギルド捜索ボタンオーバーレイ
	/// </summary>
	private UISprite searchGuildOverlay;

	/// <summary>
	/// ギルド捜索テキスト
	/// </summary>
	private UILabel searchGuildLabel;

	/// <summary>
	/// ギルド招待リストボタン
	/// </summary>
	private UIButton waitingScoutButton;

	/// <summary>
	/// ギルド招待リストボタンオーバーレイ
	/// </summary>
	private UISprite waitingScoutOverlay;

	/// <summary>
	/// ギルド招待リストテキスト
	/// </summary>
	private UILabel waitingScoutLabel;

	/// <summary>
	/// ギルド作成可能なユーザーランク
	/// </summary>
	private static readonly int REQUIRED_RANK = 20;

	/// <summary>
	/// 作成ボタンのオリジナルのラベルのテキスト
	/// </summary>
	private string originalCreateButtonText;

	/// <summary>
	/// 探すボタンのオリジナルのラベルのテキスト
	/// </summary>
	private string originalSearchButtonText;

	/// <summary>
	/// 準備中ボタンのオリジナルのラベルのテキスト
	/// </summary>
	private string originalWaitingButtonText;

	/// <summary>
	/// Filled lazily by the InvitationBadge property.
	/// </summary>
	private CommonBadgeComponent invitationBadge;

	/// <summary>
	/// このページを有効にする
	/// </summary>
	public override void Prepare()
	{
		// Paired with RestituteEnergy, which runs only after the slide-in completes.
		SingletonMonoBehaviour<PerformanceService>.Instance.WasteEnergy(this);

		// BGMの設定
		UseBGM(PageBgm.GuildBgm);

		// 背景とサブヘッダーの設定
		UseRealmBackground(true);
		HideSubFooter();
		UseSubHeader("ギルド");

		PrepareAssetBundle().Done(() =>
		{
			this.PrepareCache();
			this.PreparePart();

			this.PrepareButton();
			// Must exist before PrepareBadge, which adds its interval subscription to it.
			this.eventResources = new CompositeDisposable();
			this.PrepareBadge();

			this.Prepared();

			// 有効状態に
			Enable();

			// スライドイン
			SlideInAll().Done(() =>
			{
				Page.manager.EnableOtherButtons("4_realm");
				// レルムのチュートリアル発火条件をチェックして表示する
				IndividualTutorialData.CheckPrefsAndShowStill(IndividualTutorialData.HashKey.RealmTutorial1,
				                                              TutorialMessageId.RealmTutorial1);

				SingletonMonoBehaviour<PerformanceService>.Instance.RestituteEnergy(this);
				return;
			});
		});
	}

	/// <summary>
	/// このページを無効にする
	/// </summary>
	public override void Teardown()
	{
		this.SlideOutAll().Done(() =>
		{
			// Disposing stops the badge interval. The field is nulled so OnDestroy skips a second
			// dispose.
			this.eventResources.Dispose();
			this.eventResources = null;
			// 無効状態に
			Disable();
		});
	}

	/// <summary>
	/// キャッシュの準備
	/// </summary>
	private void PrepareCache()
	{
		// リストのトランスフォーム
		var listTransform = this.transform.Find("GuildSelect/List/Scroll View/Grid");

		// ギルド作成部分
		var createTransform = listTransform.Find("1");
		this.createGuildButton = createTransform.Find("Button").GetComponent<UIButton>();
		this.createGuildLabel = createTransform.Find("Button/Label").GetComponent<UILabel>();
		this.createGuildOverlay = createTransform.Find("Button/OverLay").GetComponent<UISprite>();

		// ギルド捜索
		var searchTransform = listTransform.Find("2");
		this.searchGuildButton = searchTransform.Find("Button").GetComponent<UIButton>();
		this.searchGuildLabel = searchTransform.Find("Button/Label").GetComponent<UILabel>();
		this.searchGuildOverlay = searchTransform.Find("Button/OverLay").GetComponent<UISprite>();

		// ギルド招待リスト
		var waitingTransform = listTransform.Find("3");
		this.waitingScoutButton = waitingTransform.Find("Button").GetComponent<UIButton>();
		this.waitingScoutLabel = waitingTransform.Find("Button/Label").GetComponent<UILabel>();
		this.waitingScoutOverlay = waitingTransform.Find("Button/OverLay").GetComponent<UISprite>();
	}

	/// <summary>
	/// パートの準備
	/// </summary>
	private void PreparePart()
	{
		var grid = this.transform.Find("GuildSelect");
		var gridObject = grid.gameObject;

		// The part slides from 1000 units along local x to the page origin.
		this.AddPart(gridObject, this.transform.TransformPoint(new Vector3(1000f, 0f, 0f)),
					 this.transform.TransformPoint(Vector3.zero));
	}

	/// <summary>
	/// ボタンの準備
	/// </summary>
	private void PrepareButton()
	{
		var user = SingletonMonoBehaviour<UserService>.Instance;
		var userRank = user.Player.Rank;

		// ギルド作成の閾値
		var isCreatable = true;
		// ギルド探す，ギルド招待リストの各閾値
		var isOtherAble = true;

		// 現時点のテキスト情報でボタンの初期化を行う
		if (string.IsNullOrEmpty(this.originalCreateButtonText)) {
			// The untouched label texts are captured only once. Later Prepare calls therefore
			// append a restriction notice to the original text instead of stacking notices.
			this.originalCreateButtonText = this.createGuildLabel.text;
		}
		if (string.IsNullOrEmpty(this.originalSearchButtonText)) {
			this.originalSearchButtonText = this.searchGuildLabel.text;
		}
		if (string.IsNullOrEmpty(this.originalWaitingButtonText)) {
			this.originalWaitingButtonText = this.waitingScoutLabel.text;
		}

		// ユーザーランクの条件と加入制限の条件をチェックして
		// それぞれのボタンの活性状態とラベルのテキストを設定する
		if (userRank < GuildSelectPage.REQUIRED_RANK)
		{
			isCreatable = false;
			// ギルド作成ボタンは最低ランクを満たさないので，無条件でランク制限のパターンになる
			this.createGuildLabel.text = this.originalCreateButtonText 
				+ string.Format("[fa7869](Rank{0}以上から可能）[-]", REQUIRED_RANK);

			if (!user.Player.CanJoinGuild)
			{
				isOtherAble = false;
				var notationStr = "[fa7869](加入制限解除後に可能）[-]";

				// ギルド探すのテキストを変更
				this.searchGuildLabel.text = this.originalSearchButtonText + notationStr;
				// ギルド招待リストのテキストを変更
				this.waitingScoutLabel.text = this.originalWaitingButtonText + notationStr;
			}
		}
		else if (!user.Player.CanJoinGuild)
		{
			// ランク制限を満たし，加入制限にひっかかった場合の全ボタン活性制限がかかった場合
			var notationStr = "[fa7869](加入制限解除後に可能）[-]";

			isCreatable = false;
			isOtherAble = false;

			// ギルド作成ボタンのテキストを変更
			this.createGuildLabel.text = this.originalCreateButtonText + notationStr;
			// ギルド探すボタンのテキストを変更
			this.searchGuildLabel.text = this.originalSearchButtonText + notationStr;
			// ギルド招待リストボタンのテキストを変更
			this.waitingScoutLabel.text = this.originalWaitingButtonText + notationStr;
		}

		// ボタンの活性状態の目張りを行う
		UIButtonExtensions.SetEnabled(this.createGuildButton, isCreatable);
		UIButtonExtensions.SetEnabled(this.searchGuildButton, isOtherAble);
		UIButtonExtensions.SetEnabled(this.waitingScoutButton, isOtherAble);

		// 条件によりオーバーレイを表示，非表示
		this.createGuildOverlay.gameObject.SetActive(!isCreatable);
		this.searchGuildOverlay.gameObject.SetActive(!isOtherAble);
		this.waitingScoutOverlay.gameObject.SetActive(!isOtherAble);
	}

	/// <summary>
	/// レルムボタンタップ
	/// </summary>
	public void OnChangeRealmTap()
	{
		// The same pattern is used by the search and waiting taps: push, tear down, then build the
		// target panel under L2 with a (0, 193, 0, -205) anchor and prepare it.
		Page.stack.Push(Page.current);
		Teardown();

		var namePanelAnchor = new Page.Anchor(0, 193, 0, -205);

		var namePage = PreparePrefab("Realm/Prefabs", "RealmSelectPanel", Page.manager.L2Object, namePanelAnchor);
		var page = namePage.GetComponent<RealmSelectPage>();
		page.Prepare();
	}

	/// <summary>
	/// ギルドを探すボタンタップ
	/// </summary>
	public void OnSearchGuildTap()
	{
		Page.stack.Push(Page.current);
		Teardown();

		var namePanelAnchor = new Page.Anchor(0, 193, 0, -205);

		var namePage = PreparePrefab("Realm/Prefabs", "GuildSearchPanel", Page.manager.L2Object, namePanelAnchor);
		var page = namePage.GetComponent<GuildSearchPage>();
		page.Prepare();
	}

	/// <summary>
	/// ギルド申請中ボタンタップ
	/// </summary>
	public void OnWaitingTap()
	{
		Page.stack.Push(Page.current);
		Teardown();

		var namePanelAnchor = new Page.Anchor(0, 193, 0, -205);

		var namePage = PreparePrefab("Realm/Prefabs", "WaitingPanel", Page.manager.L2Object, namePanelAnchor);
		var page = namePage.GetComponent<WaitingPage>();
		page.Prepare();
	}

	/// <summary>
	/// ギルド作成タップ
	/// </summary>
	public void OnCreateGuildTap()
	{
		// Opens the create popup over this page without tearing it down.
		var popup = PopupComponent.PreparePopupPrefab<GuildCreatePopup>("Realm/Prefabs", "GuildCreatePopUp");
		popup.Open();
	}

	/// <summary>
	/// ギルド招待リストタップ
	/// </summary>
	public void OnGuildScoutListTap()
	{
		Requester
				.StartWith(new GuildInvitationListRequest())
				.Done((res) =>
				{
					var invitationRes = res as GuildInvitationListResponse;
					var invitedGuildsResponse = invitationRes.Guilds;
					// Each returned guild is wrapped as GuildInvitationInformation for the
					// invitation list page.
					var invitationList = invitedGuildsResponse.Select((g) => new GuildInvitationInformation(g)).ToList();

					// 受け取ったギルド情報を引数にして、受信箱のページを作る
					Page.GoToNextPage<GuildInvitationListPage>("Realm/Prefabs", "GuildInvitationListPanel1").Subscribe((page) =>
					{
						page.Prepare(invitationList);
					});
					// ギルド招待リストを見たので、バッジの数を0にする
					SingletonMonoBehaviour<UserService>.Instance.Badge.NewGuildInvitationCount = 0;
				});
	}

	/// <summary>
	/// ギルド申請リストタップ
	/// </summary>
	public void OnGuildRequestListTap()
	{
		Requester
				.StartWith(new GuildSubscriptionListForPlayerRequest())
				.Done((res) =>
				{
					var guildSubRes = res as GuildSubscriptionListForPlayerResponse;
					var subscribingGuildsResponse = guildSubRes.Guilds;
					// SubscriptionGuildIds is replaced with the ids from this response before
					// navigating, so it matches the list shown.
					var guildList = subscribingGuildsResponse.Select((g) => new Guild(g)).ToList();
					var user = SingletonMonoBehaviour<UserService>.Instance;
					user.SubscriptionGuildIds = guildList.Select(g => g.Id).ToList();

					// 受け取ったギルド情報を引数にして、受信箱のページを作る
					Page.GoToNextPage<GuildListPage>("Realm/Prefabs", "GuildRequestListPanel").Subscribe((page) =>
					{
						page.Prepare(guildList, "加入申請中ギルド一覧", GuildListPage.Action.SUBSCRIPTION);
					});
				});
	}

	/// <summary>
	/// バッジの準備
	/// </summary>
	private void PrepareBadge()
	{
		this.UpdateBadge();

		// The badge is drawn once immediately, then every BADGE_STATUS_CHECK_SPAN seconds until
		// eventResources is disposed.
		Observable.Interval(TimeSpan.FromSeconds(Page.BADGE_STATUS_CHECK_SPAN))
				  .Subscribe(_ =>
				  {
					  this.UpdateBadge();
				  })
				  .AddTo(this.eventResources);
	}

	/// <summary>
	/// バッジの再描画
	/// </summary>
	private void UpdateBadge()
	{
		this.InvitationBadge.Count = SingletonMonoBehaviour<UserService>.Instance.Badge.NewGuildInvitationCount;
	}

	public CommonBadgeComponent InvitationBadge
	{
		get
		{
			// On first access, the badge node is found by absolute path under the "L2" object and
			// given a new CommonBadgeComponent; later calls reuse the cached component.
			return invitationBadge ?? (invitationBadge = GameObject.Find("L2").transform.Find(
				"GuildSelectPanel/GuildSelect/List/Scroll View/Grid/4/Button/CommonBadge").gameObject.AddComponent<CommonBadgeComponent>());
		}
	}

	private void OnDestroy()
	{
		// The field is null after Teardown has disposed it, or before Prepare's asset load
		// completes.
		if (this.eventResources != null)
		{
			this.eventResources.Dispose();
		}
	}
}
