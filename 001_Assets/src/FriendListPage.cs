/*
 * Shows a scrolling list of players for one of three views: friends, applications received, or
 * applications sent. The list can be re-sorted through a shared sort popup. Prepare(ListType)
 * queues the server requests for the chosen view, and its handlers store the results in
 * UserService or in this page's lists. Then the parameterless Prepare builds the page. Once the
 * asset bundles load, it reads the sort settings from prefs and fills the list, the counter and
 * the empty message. The sort state is held as three selected popup button objects whose names map
 * to enum values; OnSortClick commits or rolls back a choice and saves it to prefs as integers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using API;
using Promises;
using UnityEngine;

public class FriendListPage : Page {
	/// <summary>
	/// Selected popup button object for each setting key (sort-by, order, unit type). PrepareSort
	/// fills it from prefs, and OnSortClick rewrites it every time the sort popup closes.
	/// </summary>
	protected Dictionary<string, GameObject> currentSetting;
	/// <summary>
	/// Scroll bar value remembered at teardown so the rebuilt list can scroll back to it. Zero
	/// means there is nothing to restore, and PrepareList resets it to zero after using it.
	/// </summary>
	private float scrollPosition;

	/// <summary>
	/// Buttons currently chosen in the sort popup. Their GameObject names are keys of the name maps
	/// below, which is how ReflectCurrentSortOrder turns them into Order, SortMode and
	/// UnitTypeMode.
	/// </summary>
	protected GameObject currentSortByButtonObject;
	protected GameObject currentSortOrderButtonObject;
	protected GameObject currentUnitTypeButtonObject;

	/// <summary>
	/// Copy of the current buttons taken when the popup opens, so that OnSortClick can restore them
	/// if the user cancels.
	/// </summary>
	protected GameObject firstSortByButtonObject;
	protected GameObject firstSortOrderButtonObject;
	protected GameObject firstUnitTypeButtonObject;

	public enum ListType {
		Friends,
		PendingApplications,
		MyApplications
	};

	/// <summary>
	/// Set by Prepare(ListType) and read by almost every builder below, so it must be set before
	/// the parameterless Prepare runs.
	/// </summary>
	private ListType listType;
	/// <summary>
	/// Filled only by the response handler for the matching list type and left null for the other
	/// types. Code that reads these lists runs only under the matching listType.
	/// </summary>
	private List<FriendApplication> pendingApplicationList;
	private List<FriendApplication> myApplicationList;
	private UIGrid grid;
	private UIScrollView scrollView;
	private UIScrollBar scrollBar;
	private GameObject listPartPrefab;

	/// <summary>
	/// SaveSortSettings stores these values in prefs as integers.
	/// </summary>
	public enum SortOrder {
		ASC = 0,
		DESC = 1
	}

	/// <summary>
	/// SaveSortSettings writes these integer values to prefs, so renumbering would change how
	/// stored settings are read back. None has no entry in sortByNameMap.
	/// </summary>
	public enum SortBy {
		None = 0,
		Rank = 1,
		Awake = 2,
		Rarity = 3,
		Level = 4,
		Attribute = 5,
		LoggedAt = 6
	}

	public enum UnitType {
		LEADER,
		HELPER
	}

	/// <summary>
	/// These keys are used both in currentSetting and in the dictionary saved to prefs.
	/// </summary>
	protected static readonly string SETTING_UNIT_TYPE_KEY = "UnitType";

	protected static readonly string SETTING_SORT_BY_KEY = "SortBy";

	protected static readonly string SETTING_SORT_ORDER_KEY = "SortOrder";
	/// <summary>
	/// Prefs entry that holds the saved sort settings. It is virtual, so a subclass can keep its
	/// settings under its own entry.
	/// </summary>
	protected virtual string SortPrefsKey { get { return "SortSettingForFriend"; } }

	private SortOrder Order { get; set; }
	private SortBy SortMode { get; set; }
	private UnitType UnitTypeMode { get; set; }

	/// <summary>
	/// Sub-header text chosen by listType. The default arm covers any value outside the three named
	/// cases.
	/// </summary>
	public string SubTitleByType {
		get {
			switch (this.listType) {
			case ListType.Friends:
				return "フレンド一覧";
			case ListType.PendingApplications:
				return "承認待ちリスト";
			case ListType.MyApplications:
				return "申請中リスト";
			default:
				return "フレンド";
			}
		}
	}

	/// <summary>
	/// Text that PrepareMessage shows when the current list is empty. It is empty for an unknown
	/// type.
	/// </summary>
	public string MessageByType {
		get {
			switch (this.listType) {
			case ListType.Friends:
				return "現在フレンドがいません";
			case ListType.PendingApplications:
				return "現在あなたに届いている\n\nフレンド申請はありません";
			case ListType.MyApplications:
				return "現在あなたが送った\n\nフレンド申請はありません";
			default:
				return string.Empty;
			}
		}
	}

	/// <summary>
	/// Friend list owned by UserService. Sorting it or adding to it here changes that shared list
	/// in place.
	/// </summary>
	private List<Friend> FriendList {
		get {
			return UserService.Instance.Friends;
		}
	}

	/// <summary>
	/// Maps sort-by button names to sort modes. The names must match the children of
	/// SortPopup.Instance.SortByTransform, because LoadFromPrefs finds buttons by these names.
	/// ReflectCurrentSortOrder also indexes this map with the selected button's name, so an unknown
	/// name throws KeyNotFoundException.
	/// </summary>
	protected Dictionary<string, SortBy> sortByNameMap = new Dictionary<string, SortBy>{
		{ "1", SortBy.Rank },
		{ "2", SortBy.Awake },
		{ "3", SortBy.Rarity },
		{ "4", SortBy.Level },
		{ "5", SortBy.Attribute },
		{ "6", SortBy.LoggedAt }
	};

	/// <summary>
	/// Maps the order button names to SortOrder values. LoadFromPrefs looks up the order buttons
	/// under the popup transform by these names.
	/// </summary>
	protected Dictionary<string, SortOrder> sortOrderNameMap = new Dictionary<string, SortOrder>{
		{ "AscendingOrder", SortOrder.ASC },
		{ "DescendingOrder", SortOrder.DESC }
	};

	/// <summary>
	/// Maps the unit type button names to UnitType values. These buttons are found the same way as
	/// the order buttons.
	/// </summary>
	protected Dictionary<string, UnitType> unitTypeNameMap = new Dictionary<string, UnitType>{
		{ "UnitTypeLeader", UnitType.LEADER },
		{ "UnitTypeHelper", UnitType.HELPER }
	};

	/// <summary>
	/// Loads the data for the given list type, then builds the page. Each request's Done handler
	/// stores its response, and the parameterless Prepare runs when the promise from
	/// requester.Start completes, reading those stored results. The received-applications view also
	/// loads friends, because its counter shows the friend count, and it adds a badge update
	/// request whose response is not read.
	/// </summary>
	public void Prepare(ListType listType) {
		this.listType = listType;

		var requester = new Requester();
		switch (listType) {
		case ListType.Friends:
			var friendsReq = new FriendsRequest();
			requester.Add(friendsReq)
				.Done(res => PrepareFriends((FriendsResponse)res));
			break;
		case ListType.PendingApplications:
			var pendingApplicationsFriendsReq = new FriendsRequest();
			requester.Add(pendingApplicationsFriendsReq)
				.Done(res => PrepareFriends((FriendsResponse)res));
			var badgereq = new UpdateFriendBadgeRequest();
			requester.Add(badgereq);
			var pendingApplicationsReq = new FriendPendingApplicationsRequest();
			requester.Add(pendingApplicationsReq)
				.Done(res => PreparePendingApplications((FriendPendingApplicationsResponse)res));
			break;
		case ListType.MyApplications:
			var myApplicationsReq = new FriendMyApplicationsRequest();
			requester.Add(myApplicationsReq)
				.Done(res => PrepareMyApplications((FriendMyApplicationsResponse)res));
			break;
		}
		requester.Start().Done(() => {
			Prepare();
		});
	}

	/// <summary>
	/// Builds the page once the data is in place. PerformanceService is given this page's energy at
	/// the start and gets it back only after the slide-in finishes. PrepareCache must run before
	/// the asset bundle stage, because that stage's Done handler fills the list using the grid and
	/// prefab cached there.
	/// </summary>
	public override void Prepare() {
		PerformanceService.Instance.WasteEnergy(this);

		UseSubHeader(this.SubTitleByType);
		UseBackground("MyPage/Common");

		UseBGM(PageBgm.MyPage);

		PreparePart();
		PrepareCache();

		manager.EnableAllButtons();

		Prepared();

		// NOTE: 開いたら有無に関わらず赤ポチ消えるとこの表示が実際はサーバから申請があるが主導権を端末に渡す一種の利便性
		var requester = new Requester();
		var badgereq = new UpdateFriendBadgeRequest();
		requester.Add(badgereq);

		// The returned promise is not awaited, so the slide-in below starts at once. After the
		// bundles load, PrepareAssetBundle's own handler fills the page, slides it in again and
		// enables it.
		this.PrepareAssetBundle();
		SlideInAll().Done(() => {
			PerformanceService.Instance.RestituteEnergy(this);
		});
	}

	/// <summary>
	/// Passes the friend response to UserService, which owns the list read through FriendList.
	/// </summary>
	private void PrepareFriends(FriendsResponse response) {
		UserService.Instance.PrepareFriends(response);
	}

	/// <summary>
	/// Replaces the received-applications list rather than appending to it, wrapping each raw entry
	/// in a FriendApplication.
	/// </summary>
	private void PreparePendingApplications(FriendPendingApplicationsResponse response) {
		this.pendingApplicationList = new List<FriendApplication>();
		foreach (var apl in response.PendingApplications) {
			this.pendingApplicationList.Add(new FriendApplication(apl));
		}
	}

	/// <summary>
	/// Replaces the sent-applications list in the same way as PreparePendingApplications.
	/// </summary>
	private void PrepareMyApplications(FriendMyApplicationsResponse response) {
		this.myApplicationList = new List<FriendApplication>();
		foreach (var apl in response.MyApplications) {
			this.myApplicationList.Add(new FriendApplication(apl));
		}
	}

	/// <summary>
	/// Declared with new, so it hides the base method and runs only when called through this type,
	/// as Prepare does. Sort settings are applied before PrepareList because the comparers read
	/// Order, SortMode and UnitTypeMode.
	/// </summary>
	protected new Promise PrepareAssetBundle() {
		return base.PrepareAssetBundle().Done(() => {
			PrepareSort();

			this.PrepareList();
			this.PrepareCount();
			this.PrepareMessage();

			SlideInAll().Done(() => {
				this.Enable();
			});
		});
	}

	/// <summary>
	/// If the bundles never finished loading, the page is forced down without sliding out.
	/// Otherwise the scroll bar value is remembered after the slide-out, but only when the list can
	/// scroll and is not at the top, so PrepareList can restore it next time.
	/// </summary>
	public override void Teardown() {
		if (!this.IsAssetBundleLoaded) {
			this.ForceTeardownAssetBundle();
			return;
		}

		this.TeardownList();

		SlideOutAll().Done(() => {
			if (this.scrollBar.value > 0f && this.scrollView.shouldMoveVertically) {
				this.scrollPosition = this.scrollBar.value;
			}
			this.Disable();
		});
	}

	/// <summary>
	/// Registers the list and the counter as sliding parts, giving each a start point and an end
	/// point. The list slides in from 1000 units to the right to the page origin. The counter moves
	/// on y from -620 up to -406. TransformPoint converts these local points to world space.
	/// </summary>
	private void PreparePart() {
		var list = this.transform.Find("List").gameObject;
		this.AddPart(list, this.transform.TransformPoint(new Vector3(1000f,   0f, 0f)), this.transform.TransformPoint(Vector3.zero));
		var count = this.transform.Find("Count").gameObject;
		this.AddPart(count, this.transform.TransformPoint(new Vector3(   0f,-620f, 0f)), this.transform.TransformPoint(new Vector3(0f, -406f, 0f)));
	}

	/// <summary>
	/// For each player in the current list, collects three asset paths: the leader icon, the helper
	/// icon and the degree. It then asks ResourceService to fetch them. Three players give nine
	/// paths.
	/// </summary>
	protected override void PrepareAssetBundleCore() {
		var paths = new List<string>();

		switch (this.listType) {
		case ListType.Friends:
			foreach (var friend in FriendList) {
				paths.Add(friend.PlayerInformation.LeaderUnit.IconAssetBundlePath);
				paths.Add(friend.PlayerInformation.HelperUnit.IconAssetBundlePath);
				paths.Add(friend.PlayerInformation.Degree.AssetBundlePath);
			}
			break;
		case ListType.PendingApplications:
			foreach (var couple in this.pendingApplicationList) {
				paths.Add(couple.PlayerInformation.LeaderUnit.IconAssetBundlePath);
				paths.Add(couple.PlayerInformation.HelperUnit.IconAssetBundlePath);
				paths.Add(couple.PlayerInformation.Degree.AssetBundlePath);
			}
			break;
		case ListType.MyApplications:
			foreach (var couple in this.myApplicationList) {
				paths.Add(couple.PlayerInformation.LeaderUnit.IconAssetBundlePath);
				paths.Add(couple.PlayerInformation.HelperUnit.IconAssetBundlePath);
				paths.Add(couple.PlayerInformation.Degree.AssetBundlePath);
			}
			break;
		default:
			break;
		}

		ResourceService.Instance.WillFetch(paths, 0);
	}

	/// <summary>
	/// Finds scene objects by fixed paths, so renaming them in the prefab breaks these lookups. The
	/// row prefab is loaded from Resources.
	/// </summary>
	private void PrepareCache() {
		this.scrollView = this.transform.Find("List/Scroll View").GetComponent<UIScrollView>();
		this.grid = this.scrollView.transform.Find("grid").GetComponent<UIGrid>();
		this.listPartPrefab = Resources.Load<GameObject>("OtherMenu/Prefabs/Friend/FriendListPart");
		this.scrollBar = this.transform.Find("List/Scroll Bar").GetComponent<UIScrollBar>();
	}

	/// <summary>
	/// Clears the grid and rebuilds one row per player, after sorting the backing list in place
	/// with the current comparers. Rows for received applications get accept and reject callbacks.
	/// Rows for sent applications show only the application time.
	/// </summary>
	private void PrepareList() {
		NGUITools.DestroyChildren(this.grid.transform);

		switch (this.listType) {
		case ListType.Friends:
			this.FriendList.Sort((a,b) => this.Compare(a,b));
			foreach (var friend in this.FriendList) {
				PrepareListItemCore(this.grid.transform, this.listPartPrefab, friend.PlayerInformation);
			}
			break;
		case ListType.PendingApplications:
			this.pendingApplicationList.Sort((a,b) => this.Compare(a,b));
			foreach (var application in this.pendingApplicationList) {
				// Kept in a local variable so that each row's callbacks refer to that row's
				// player.
				var player = application.PlayerInformation;
				PrepareListItemCore(this.grid.transform, this.listPartPrefab, application.PlayerInformation,
					applicationTime: application.AppliedAt,
					onAccept: () => this.OnAcceptClick(player), 
					onReject: () => this.OnRejectClick(player));
			}
			break;
		case ListType.MyApplications:
			this.myApplicationList.Sort((a,b) => this.Compare(a,b));
			foreach (var application in this.myApplicationList) {
				PrepareListItemCore(this.grid.transform, this.listPartPrefab, application.PlayerInformation,
					applicationTime: application.AppliedAt);
			}
			break;
		}

		// Reposition lays out the new children, and ResetPosition returns the view to the top. The
		// saved position is then applied once and cleared, so a later rebuild starts from the top
		// again.
		this.grid.Reposition();
		this.scrollView.ResetPosition();
		if (this.scrollPosition != 0f && this.scrollView.shouldMoveVertically) {
			this.scrollView.MovePositionY(this.scrollPosition);
			this.scrollPosition = 0f;
		}
	}

	/// <summary>
	/// Creates one row under the grid and fills in the name, rank, last login, the unit shown
	/// (leader or helper, per UnitTypeMode) and the degree. Optional arguments turn parts on. A
	/// non-null applicationTime shows the application label, and a non-null onAccept or onReject
	/// shows and wires that button. It returns the row's Friend child, not the root object it
	/// created.
	/// </summary>
	private Transform PrepareListItemCore(Transform listTransform, GameObject listPartPrefab, PlayerInformation player,
		DateTime? applicationTime = null, EventDelegate.Callback onAccept = null, EventDelegate.Callback onReject = null) {

		var gameObject = NGUITools.AddChild(listTransform.gameObject, listPartPrefab);
		var item = gameObject.transform.Find("Friend");

		var friendStatus = item.Find("FriendStatus");
		friendStatus.Find("Name").GetComponent<UILabel>().text = player.Name;
		friendStatus.Find("Rank/Number").GetComponent<UILabel>().text = player.Rank.ToString();

		var lastLoginAt = TimeTools.TimeAgoInWords(player.LoggedAt);
		friendStatus.Find("Login").GetComponent<UILabel>().text = string.Format("最終プレイ: {0}", lastLoginAt);

		var unitListItem = item.Find("UnitListItem");
		var unit = this.FriendUnit(player);
		var attribute = unit.Attr;

		unitListItem.Find("icon").GetComponent<UI2DSprite>().sprite2D = ResourceService.Instance.LoadSprite(unit.IconPath);

		unitListItem.Find("label").GetComponent<UILabel>().text = string.Format("Lv. {0}", unit.Level);
		var awakeLabel = unitListItem.Find("Awake").GetComponent<UILabel>();
		Unit.SetAwakeLabel(unit, awakeLabel);

		var application = friendStatus.Find("Application");
		application.gameObject.SetActive(applicationTime != null);
		if (applicationTime != null) {
			application.GetComponent<UILabel>().text = string.Format("フレンド申請: {0}", TimeTools.TimeAgoInWords((DateTime)applicationTime));
		}

		// Tapping the row opens the detail panel for this player.
		item.GetComponent<UIButton>().onClick.Add(new EventDelegate(() => this.OnClickFriend(player)));

		// NOTE: 申し込み来たときに受け取る/拒否するボタンこちらを設定して有効にする
		var accept = item.Find("Accept");
		var reject = item.Find("Reject");
		accept.gameObject.SetActive(onAccept != null);
		if (onAccept != null) {
			var acceptButton = accept.Find("Button");
			var acceptButtonButton = acceptButton.GetComponent<UIButton>();
			// The prefab's click list is cleared first, so only this row's callback is attached.
			acceptButtonButton.onClick.Clear();
			acceptButtonButton.onClick.Add(new EventDelegate(onAccept));
			acceptButtonButton.gameObject.GetComponent<SoundEffectComponent>().AddMissingEvent();
		}

		reject.gameObject.SetActive(onReject != null);
		if (onReject != null) {
			var rejectButton = reject.Find("Button");
			var rejectButtonButton = rejectButton.GetComponent<UIButton>();
			rejectButtonButton.onClick.Clear();
			rejectButtonButton.onClick.Add(new EventDelegate(onReject));
			rejectButtonButton.gameObject.GetComponent<SoundEffectComponent>().AddMissingEvent();
		}


		var playerTitleItem = item.FindComponent<PlayerTitleItem>("PlayerTitleItem");
		playerTitleItem.Prepare(player.Degree);
		return item;
	}

	/// <summary>
	/// Destroys each object under the grid that carries a UIDragScrollView component.
	/// </summary>
	private void TeardownList() {
		var content = this.transform.Find("List/Scroll View/grid");
		foreach (var dragScroll in content.GetComponentsInChildren<UIDragScrollView>()) {
			Destroy(dragScroll.gameObject);
		}
	}

	/// <summary>
	/// Fills the counter as current/max. The friends and received views both show the friend count
	/// against Player.MaxFriend, for example 12/50. The sent view uses its own title and shows the
	/// sent applications against User.FRIEND_APPLICATION_LIMIT.
	/// </summary>
	private void PrepareCount() {
		var title = this.transform.Find("Count/title");
		var number = this.transform.Find("Count/number");

		var title_text = "フレンド数";
		var number_current = 0;
		var number_max = 0;

		switch (this.listType) {
		case ListType.Friends:
			number_current = this.FriendList.Count;
			number_max = UserService.Instance.Player.MaxFriend;
			break;
		case ListType.PendingApplications:
			number_current = this.FriendList.Count;
			number_max = UserService.Instance.Player.MaxFriend;
			break;
		case ListType.MyApplications:
			title_text = "フレンド申請数";
			number_current = this.myApplicationList.Count;
			number_max = User.FRIEND_APPLICATION_LIMIT;
			break;
		}

		title.GetComponent<UILabel>().text = title_text;
		number.GetComponent<UILabel>().text = string.Format("{0}/{1}", number_current, number_max);
	}

	/// <summary>
	/// Shows the empty-list message only when the current list has no entries. With one or more
	/// entries, the message object is hidden.
	/// </summary>
	private void PrepareMessage() {
		var playerCount = 0;
		switch (this.listType) {
		case ListType.Friends:
			playerCount = this.FriendList.Count;
			break;
		case ListType.PendingApplications:
			playerCount = this.pendingApplicationList.Count;
			break;
		case ListType.MyApplications:
			playerCount = this.myApplicationList.Count;
			break;
		}

		var message = this.transform.Find("List/Message").GetComponent<UILabel>();

		var displayMessage = playerCount > 0;
		message.text = this.MessageByType;
		message.gameObject.SetActive(!displayMessage);
	}

	/// <summary>
	/// Pushes this page onto the page stack and tears down the current page, then builds the detail
	/// panel under L2Object. The detail kind follows listType. The update callback lets the detail
	/// page report changes back to this page's lists.
	/// </summary>
	private void OnClickFriend(PlayerInformation player) {
		stack.Push(this);
		Page.current.Teardown();

		var anchor = new Page.Anchor(0, 193, 0, -193);
		var detailObject = PreparePrefab("OtherMenu/Prefabs/Friend", "PlayerInformationPanel", manager.L2Object, anchor, false);
		PlayerDetail detail = null;
		switch (this.listType) {
		case ListType.Friends:
			detail = PlayerDetail.NewFriend(player);
			break;
		case ListType.PendingApplications:
			detail = PlayerDetail.NewApplicant(player);
			break;
		case ListType.MyApplications:
			detail = PlayerDetail.NewApplied(player);
			break;
		}
		var page = detailObject.GetComponent<PlayerInformationPage>();
		page.Prepare(detail, this);
		page.PlayerDetailUpdateCallback = this.PlayerDetailUpdateCallback;
	}

	/// <summary>
	/// Keeps the local application lists in step with the detail page's result, matching players by
	/// Id. It adds an entry dated now if the player became an applicant, removes the entry if the
	/// player stopped being one, or otherwise refreshes the stored player info. The friends view
	/// changes nothing here.
	/// </summary>
	private void PlayerDetailUpdateCallback(PlayerDetail detail) {
		FriendApplication app;
		switch (this.listType) {
		case ListType.Friends:
			break;
		case ListType.PendingApplications:
			app = this.pendingApplicationList.Find(a => a.PlayerInformation.Id == detail.PlayerInformation.Id);
			if (detail.IsApplicant && app == null) {
				this.pendingApplicationList.Add(new FriendApplication(DateTime.Now, detail.PlayerInformation));
			} else if (!detail.IsApplicant && app != null) {
				this.pendingApplicationList.Remove(app);
			} else if (detail.IsApplicant && app != null) {
				app.PlayerInformation = detail.PlayerInformation;
			}
			break;
		case ListType.MyApplications:
			app = this.myApplicationList.Find(a => a.PlayerInformation.Id == detail.PlayerInformation.Id);
			if (detail.IsApplied && app == null) {
				this.myApplicationList.Add(new FriendApplication(DateTime.Now, detail.PlayerInformation));
			} else if (!detail.IsApplied && app != null) {
				this.myApplicationList.Remove(app);
			} else if (detail.IsApplied && app != null) {
				app.PlayerInformation = detail.PlayerInformation;
			}
			break;
		}
	}

	/// <summary>
	/// Asks for confirmation first. The request is sent only when the popup's promise resolves.
	/// </summary>
	private void OnAcceptClick(PlayerInformation player) {
		var message = string.Format("{0}さんを\nフレンドに登録しますか？", player.Name);
		Popup.Instance.Open(message).Done(()=>this.OnExecuteAcceptClick(player));
	}

	/// <summary>
	/// After the server accepts, moves the player from the received list into the shared friend
	/// list and rebuilds the page. Matching compares PlayerInformation references, so it depends on
	/// the same object the row was built from.
	/// </summary>
	private void OnExecuteAcceptClick(PlayerInformation player) {
		UpdateFriendsRequester.RequestSingleFriend(player.Id, "accept").Done(res => {
			var friend = this.pendingApplicationList.Find(application => application.PlayerInformation == player).PlayerInformation;
			this.FriendList.Add(new Friend(friend));
			this.pendingApplicationList.RemoveAll(application => application.PlayerInformation == player);
			this.Prepare();
		});
	}

	private void OnRejectClick(PlayerInformation player) {
		var message = string.Format("{0}さんの申請を\n本当に削除しますか？", player.Name);
		Popup.Instance.Open(message).Done(()=>this.OnExecuteRejectClick(player));
	}

	/// <summary>
	/// After the server rejects, drops the application from the received list by reference and
	/// rebuilds the page.
	/// </summary>
	private void OnExecuteRejectClick(PlayerInformation player) {
		UpdateFriendsRequester.RequestSingleFriend(player.Id, "reject").Done(res => {
			this.pendingApplicationList.RemoveAll(application => application.PlayerInformation == player);
			this.Prepare();
		});
	}

	/// <summary>
	/// Chooses which of the player's two units the rows display and the sorts compare.
	/// </summary>
	private Unit FriendUnit(PlayerInformation player) {
		return (this.UnitTypeMode == UnitType.LEADER) ? player.LeaderUnit : player.HelperUnit;
	}

	/// <summary>
	/// Orders by the selected sort. On a tie it falls back to the most recent login first, because
	/// b is compared with a. Order does not reverse this tie-break.
	/// </summary>
	private int Compare(Friend a, Friend b) {
		var twoPlayerOrdering = this.ComparePlayer(a.PlayerInformation, b.PlayerInformation);
		if (twoPlayerOrdering == 0) {
			twoPlayerOrdering = b.LoggedAt.CompareTo(a.LoggedAt);
		}
		return twoPlayerOrdering;
	}

	/// <summary>
	/// Same as the Friend comparer, but it takes the login time from the application's player info.
	/// </summary>
	private int Compare(FriendApplication a, FriendApplication b) {
		var twoPlayerOrdering = this.ComparePlayer(a.PlayerInformation, b.PlayerInformation);
		if (twoPlayerOrdering == 0) {
			twoPlayerOrdering = b.PlayerInformation.LoggedAt.CompareTo(a.PlayerInformation.LoggedAt);
		}
		return twoPlayerOrdering;
	}

	/// <summary>
	/// Descending order swaps the arguments instead of negating the result. For ranks 10 and 20,
	/// ascending gives CompareTo(10, 20) = -1, so 10 comes first. Descending compares 20 with 10
	/// and gets 1, so 20 comes first.
	/// </summary>
	private int ComparePlayer(PlayerInformation playerA, PlayerInformation playerB) {
		var ordering = 0;

		if (this.Order == SortOrder.ASC) {
			ordering = this.CompareCore(playerA, playerB);
		} else {
			ordering = this.CompareCore(playerB, playerA);
		}

		return ordering;
	}

	/// <summary>
	/// SortBy.None, or any value not listed here, gives 0, leaving only the login tie-break.
	/// LoggedAt compares B with A, so in ascending order newer logins come first.
	/// </summary>
	private int CompareCore(PlayerInformation playerA, PlayerInformation playerB) {
		var unitA = this.FriendUnit(playerA);
		var unitB = this.FriendUnit(playerB);

		var ordering = 0;
		switch (this.SortMode) {
		case SortBy.Rank:
			ordering = playerA.Rank.CompareTo(playerB.Rank);
			break;
		case SortBy.Awake:
			ordering = unitA.AwakeCount.CompareTo(unitB.AwakeCount);
			break;
		case SortBy.Rarity:
			ordering = unitA.RarityId.CompareTo(unitB.RarityId);
			break;
		case SortBy.Attribute:
			ordering = unitA.Attr.Type.CompareTo(unitB.Attr.Type);
			break;
		case SortBy.Level:
			ordering = unitA.Level.CompareTo(unitB.Level);
			break;
		case SortBy.LoggedAt:
			ordering = playerB.LoggedAt.CompareTo(playerA.LoggedAt);
			break;
		}

		return ordering;
	}

	/// <summary>
	/// Points the shared popup at the friend prefab and rebuilds its objects only if a different
	/// popup was used before. It then loads the saved settings into the three current buttons and
	/// applies them. It must run before PrepareList, because the comparers read the applied modes.
	/// </summary>
	protected void PrepareSort() {
		SortPopup.Instance.SortPopupPrefabName = "PopUpFriend";
		if (!SortPopup.Instance.IsSamePopUpObjectAsPrev) {
			SortPopup.Instance.InitializeAllObjects();
		}
		currentSetting = LoadFromPrefs();
		currentSetting.Keys.ToList().ForEach( key => {
			if (key == SETTING_SORT_BY_KEY) {
				currentSortByButtonObject = currentSetting[key];
			}
			if (key == SETTING_SORT_ORDER_KEY) {
				currentSortOrderButtonObject = currentSetting[key];
			}
			if (key == SETTING_UNIT_TYPE_KEY) {
				currentUnitTypeButtonObject = currentSetting[key];
			}
		});
		ReflectCurrentSortOrder();
	}

	/// <summary>
	/// Opening the popup disables the current buttons and records them. OK applies the choice and
	/// re-sorts the list, while Cancel restores the recorded buttons. In either case the selection
	/// is written into currentSetting, saved, and the popup closed.
	/// </summary>
	public void OnSortClick() {
		PrepareSortPopup();

		PreparePopupSortButtons();

		ConfirmSortOptions().
			Done(() => {
				ReflectCurrentSortOrder();
				PrepareList();
			}).
			Fail(() => {
				currentSortByButtonObject = firstSortByButtonObject;
				currentSortOrderButtonObject = firstSortOrderButtonObject;
				currentUnitTypeButtonObject = firstUnitTypeButtonObject;
			}).
			Always(() => {
				currentSetting[SETTING_SORT_BY_KEY] = currentSortByButtonObject;
				currentSetting[SETTING_SORT_ORDER_KEY] = currentSortOrderButtonObject;
				currentSetting[SETTING_UNIT_TYPE_KEY] = currentUnitTypeButtonObject;

				SaveSortSettings();
				SortPopup.Instance.Close();
			});
	}

	/// <summary>
	/// Turns the selected button names into the three modes through the name maps. It then sets the
	/// header sort button to the selected sort-by button's label and wires it to reopen the popup.
	/// </summary>
	private void ReflectCurrentSortOrder() {
		Order = sortOrderNameMap[currentSortOrderButtonObject.name];
		SortMode = sortByNameMap[currentSortByButtonObject.name];
		UnitTypeMode = unitTypeNameMap[currentUnitTypeButtonObject.name];
		var labelString = currentSortByButtonObject.transform.Find("Label").GetComponent<UILabel>().text;

		UseSortButton(labelString, () => OnSortClick());
	}

	/// <summary>
	/// A disabled button marks the current choice, so every button is enabled first and then the
	/// three current ones are disabled.
	/// </summary>
	private void PrepareSortPopup() {
		ResetAllPopupSortButtons();

		UpdatePopupSortButtonDisabled(currentSortOrderButtonObject, true);
		UpdatePopupSortButtonDisabled(currentSortByButtonObject, true);
		UpdatePopupSortButtonDisabled(currentUnitTypeButtonObject, true);

		firstSortByButtonObject = currentSortByButtonObject;
		firstSortOrderButtonObject = currentSortOrderButtonObject;
		firstUnitTypeButtonObject = currentUnitTypeButtonObject;
	}

	/// <summary>
	/// Rebinds each popup button's click to this page's handlers by method name through
	/// EventDelegate. Old handlers are cleared first because the popup is shared.
	/// </summary>
	private void PreparePopupSortButtons() {
		// NOTE: onClick の登録・・・
		UIButton ascendingButton = SortPopup.Instance.AscendingOrderObject.GetComponent<UIButton>();
		UIButton descendingButton = SortPopup.Instance.DescendingOrderObject.GetComponent<UIButton>();
		IEnumerable<UIButton> sortByButtons = SortPopup.Instance.SortByTransform.Cast<Transform>().Select(t => t.GetComponent<UIButton>());
		UIButton unitTypeLeaderButton = SortPopup.Instance.UnitTypeLeaderObject.GetComponent<UIButton>();
		UIButton unitTypeHelperButton = SortPopup.Instance.UnitTypeHelperObject.GetComponent<UIButton>();
		EventDelegate onSortOrderChanged = new EventDelegate(this, "OnSortOrderButtonClick");

		ascendingButton.onClick.Clear();
		ascendingButton.onClick.Add(onSortOrderChanged);
		ascendingButton.gameObject.GetComponent<SoundEffectComponent>().AddMissingEvent();

		descendingButton.onClick.Clear();
		descendingButton.onClick.Add(onSortOrderChanged);
		descendingButton.gameObject.GetComponent<SoundEffectComponent>().AddMissingEvent();

		EventDelegate onSortByChanged = new EventDelegate(this, "OnSortByButtonClick");
		foreach (UIButton button in sortByButtons) {
			button.onClick.Clear();
			button.onClick.Add(onSortByChanged);
			button.gameObject.GetComponent<SoundEffectComponent>().AddMissingEvent();
		}

		{
			EventDelegate onUnitTypeChanged = new EventDelegate(this, "OnUnitTypeButtonClick");
			unitTypeLeaderButton.onClick.Clear();
			unitTypeLeaderButton.onClick.Add(onUnitTypeChanged);
			unitTypeLeaderButton.gameObject.GetComponent<SoundEffectComponent>().AddMissingEvent();

			unitTypeHelperButton.onClick.Clear();
			unitTypeHelperButton.onClick.Add(onUnitTypeChanged);
			unitTypeHelperButton.gameObject.GetComponent<SoundEffectComponent>().AddMissingEvent();
		}
	}

	/// <summary>
	/// Enables every sort-by, order and unit type button again and sets each one's default color to
	/// a mid grey (0.6, 0.6, 0.6).
	/// </summary>
	private void ResetAllPopupSortButtons() {
		Transform grid = SortPopup.Instance.SortByTransform;
		IEnumerable<UIButton> sortByButtons = grid.Cast<Transform>().Select(t => t.GetComponent<UIButton>());
		foreach (UIButton button in sortByButtons) {
			UpdatePopupSortButtonDisabled(button.gameObject, false);
		}
		// NGUI Way
		foreach (UIButtonColor color in grid.GetComponentsInChildren<UIButtonColor>()) {
			Color newColor = new Color(0.6f, 0.6f, 0.6f);
			color.defaultColor = newColor;
		}
		GameObject[] buttonObjs = new GameObject[] {
			SortPopup.Instance.AscendingOrderObject,
			SortPopup.Instance.DescendingOrderObject,
			SortPopup.Instance.UnitTypeLeaderObject,
			SortPopup.Instance.UnitTypeHelperObject
		};
		foreach (GameObject buttonObj in buttonObjs) {
			UpdatePopupSortButtonDisabled(buttonObj, false);
			UIButtonColor btnColor = buttonObj.GetComponent<UIButtonColor>();
			Color newColor = new Color(0.6f, 0.6f, 0.6f);
			btnColor.defaultColor = newColor;
		}
	}

	/// <summary>
	/// UIButton.current is the button whose click is being handled. The old choice is enabled again
	/// and the new one disabled, which keeps the disabled button as the selected one.
	/// </summary>
	public void OnSortOrderButtonClick() {
		var newButtonObject = UIButton.current.gameObject;
		var oldButtonObject = currentSortOrderButtonObject;

		currentSortOrderButtonObject = newButtonObject;
		UpdatePopupSortButtonDisabled(oldButtonObject, false);
		UpdatePopupSortButtonDisabled(newButtonObject, true);
	}

	/// <summary>
	/// Same swap as the order handler, applied to the sort-by buttons.
	/// </summary>
	public void OnSortByButtonClick() {
		var newButtonObject = UIButton.current.gameObject;
		var oldButtonObject = currentSortByButtonObject;

		currentSortByButtonObject = newButtonObject;
		UpdatePopupSortButtonDisabled(oldButtonObject, false);
		UpdatePopupSortButtonDisabled(newButtonObject, true);
	}

	/// <summary>
	/// Same swap as the order handler, applied to the unit type buttons.
	/// </summary>
	public void OnUnitTypeButtonClick() {
		var newButtonObject = UIButton.current.gameObject;
		var oldButtonObject = currentUnitTypeButtonObject;

		currentUnitTypeButtonObject = newButtonObject;
		UpdatePopupSortButtonDisabled(oldButtonObject, false);
		UpdatePopupSortButtonDisabled(newButtonObject, true);
	}

	/// <summary>
	/// In this popup, disabled means selected.
	/// </summary>
	private void UpdatePopupSortButtonDisabled(GameObject selectedObject, bool disabled) {
		var button = selectedObject.GetComponent<UIButton>();
		button.isEnabled = !disabled;
	}

	/// <summary>
	/// Opens the popup and returns a promise that OK resolves and Cancel rejects. Old handlers on
	/// both buttons are cleared, so only this promise is settled.
	/// </summary>
	private Promise ConfirmSortOptions() {
		SortPopup.Instance.Open();

		var deffered = new Deferred();

		Transform sortTransform = SortPopup.Instance.SortPopupTransform;

		UIButton oKButton = SortPopup.Instance.OKButton;
		EventDelegate oKEvent = new EventDelegate( () => deffered.Resolve() );
		oKButton.onClick.Clear();
		oKButton.onClick.Add(oKEvent);
		oKButton.gameObject.GetComponent<SoundEffectComponent>().AddMissingEvent();

		UIButton cancelButton = SortPopup.Instance.CancelButton;
		EventDelegate cancelEvent = new EventDelegate( () => deffered.Reject() );
		cancelButton.onClick.Clear();
		cancelButton.onClick.Add(cancelEvent);
		cancelButton.gameObject.GetComponent<SoundEffectComponent>().AddMissingEvent();

		return deffered.Promise();
	}

	/// <summary>
	/// Reads the saved settings, or the defaults (Rank, descending, helper) when nothing is stored.
	/// Each stored enum value is turned into the matching popup button object. A value with no name
	/// in its map falls back to the default passed in here. For example, a stored SortBy.None
	/// resolves to the Rarity button's name, because None has no entry in sortByNameMap.
	/// </summary>
	protected Dictionary<string, GameObject> LoadFromPrefs() {
		var hash = Singleton<PrefsUtil>.Instance.Get(SortPrefsKey) as Dictionary<string, object>;
		if (hash == null) {
			hash = new Dictionary<string, object>{
				{ SETTING_SORT_BY_KEY, SortBy.Rank },
				{ SETTING_SORT_ORDER_KEY, SortOrder.DESC },
				{ SETTING_UNIT_TYPE_KEY, UnitType.HELPER }
			};
		}

		// 古いデータとの後方互換のために型が複雑なため設定をしています
		var result = new Dictionary<string, GameObject>();
		var sortByObjectName = CurrentSettingKeyToObjectName(hash, SETTING_SORT_BY_KEY, sortByNameMap, SortBy.Rarity);
		var sortByObject = SortPopup.Instance.SortByTransform.FindGameObject(sortByObjectName);
		result.Add(SETTING_SORT_BY_KEY, sortByObject);

		var sortOrderObjectName = CurrentSettingKeyToObjectName(hash, SETTING_SORT_ORDER_KEY, sortOrderNameMap, SortOrder.DESC);
		var sortOrderObject = SortPopup.Instance.SortPopupTransform.FindGameObject(sortOrderObjectName);
		result.Add(SETTING_SORT_ORDER_KEY, sortOrderObject);

		var unitTypeObjectName = CurrentSettingKeyToObjectName(hash, SETTING_UNIT_TYPE_KEY, unitTypeNameMap, UnitType.HELPER);
		var unitTypeObject = SortPopup.Instance.SortPopupTransform.FindGameObject(unitTypeObjectName);
		result.Add(SETTING_UNIT_TYPE_KEY, unitTypeObject);

		return result;
	}

	/// <summary>
	/// Reverse of the lookup in LoadFromPrefs: gives the enum value for the button stored under a
	/// key. It returns the default when the key, the object or its name is missing from the maps.
	/// </summary>
	private T CurrentSettingObjectToKey<T>(string settingKey, Dictionary<string, T> nameMap, T defaultValue) {
		if (!currentSetting.ContainsKey(settingKey)) {
			return defaultValue;
		}
		var settingObject = currentSetting[settingKey];
		if (settingObject == null) {
			return defaultValue;
		}
		var name = settingObject.name;
		if (!nameMap.ContainsKey(name)) {
			return defaultValue;
		}
		return nameMap[name];
	}

	/// <summary>
	/// Writes the three choices to SortPrefsKey as integers and saves at once. For example, Level,
	/// ascending and leader are stored as 4, 0 and 0.
	/// </summary>
	protected void SaveSortSettings() {
		var sortBy = CurrentSettingObjectToKey(SETTING_SORT_BY_KEY, sortByNameMap, SortBy.Rarity);
		var sortOrder = CurrentSettingObjectToKey(SETTING_SORT_ORDER_KEY, sortOrderNameMap, SortOrder.DESC);
		var unitType = CurrentSettingObjectToKey(SETTING_UNIT_TYPE_KEY, unitTypeNameMap, UnitType.HELPER);

		var payload = new Dictionary<string, object>{
			{ SETTING_SORT_BY_KEY, (int)sortBy },
			{ SETTING_SORT_ORDER_KEY, (int)sortOrder },
			{ SETTING_UNIT_TYPE_KEY, (int)unitType }
		};
		Singleton<PrefsUtil>.Instance.Set(SortPrefsKey, payload);
		Singleton<PrefsUtil>.Instance.Save();
	}

	/// <summary>
	/// Casts the stored value to T, then inverts the name map from values to names to find the
	/// button name. An unknown value uses defaultValue's name instead. The inversion works because
	/// each map's values are distinct.
	/// </summary>
	private static string CurrentSettingKeyToObjectName<T>(Dictionary<string, object> hash, string settingKey, Dictionary<string, T> nameMap, T defaultValue) {
		T valueInEnum = defaultValue; // キーがなかったとき用
		if (hash.ContainsKey(settingKey)) {
			valueInEnum = (T)hash[settingKey];
		}
		var reversed = nameMap.ToDictionary(kvp => kvp.Value, kvp => kvp.Key);
		if (!reversed.ContainsKey(valueInEnum)) {
			return reversed[defaultValue];
		}
		return reversed[valueInEnum];
	}
}
