/*
 * Lists joinable multiplayer rooms for a search condition and opens a room's detail page when one
 * is tapped. Prepare(condition) stores the condition before the base prepare runs. Each prepare
 * sets the background and BGM, creates a fresh eventResources and fetches the list behind a
 * loading indicator. Teardown destroys the rows and disposes those resources. A fetch sends the
 * condition's request, drops full rooms, wraps each remaining room in MultiRoom and prefetches
 * host icons and title assets before it replaces the rows. The update button, the search popup and
 * the password popup each fetch again with the current condition.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;
using API;

[Prefab("Quest/Prefabs/Multi/MultiLobbyPanel")]
public class RoomListPage : ObservablePage {

	/// <summary>
	/// Same path as the Prefab attribute on RoomListItem.
	/// </summary>
	private static readonly string ROOM_LIST_ITEM_PATH = "Quest/Prefabs/Multi/MultiRoomListItem";

	private UIScrollView uiScrollView;
	private UIGrid uiGrid;
	private GameObject messageObject;
	private UIButton conditionButton;
	private UIButton passwordButton;

	private RoomSearchPage conditionPopup;

	/// <summary>
	/// Subscriptions of the current prepare cycle; created on each prepare and disposed and set to
	/// null on teardown or destroy.
	/// </summary>
	private CompositeDisposable eventResources;

	private RoomSearchCondition condition;
	private bool isForwardTransition = false;

	/// <summary>
	/// The condition must be set first, because the prepare handlers read it.
	/// </summary>
	public void Prepare(RoomSearchCondition condition) {
		this.condition = condition;
		Prepare();
	}
	
	protected override void PrepareOnce() {
		// 更新ボタン
		UseUpdateButton(OnClickUpdateButton);

		// タイトル
		UseSubHeader("マルチルーム一覧");

		// フッター
		UseSubFooter();

		PrepareCache();
		PrepareEvent();

		OnPrepareAsObservable()
			.Subscribe(_ => {
				SetPageBackgroundAndBgm();
				// Must exist before JoinLobbyAsync, which adds its subscription to it.
				eventResources = new CompositeDisposable();
				JoinLobbyAsync();
			});

		OnTeardownAsObservable()
			.Subscribe(_ => {
				TeardownListItem();
				TeardownCore();
			});

	}

	private void PrepareCache() {
		var room = transform.Find("MultiRoomList");
		uiScrollView = room.FindComponent<UIScrollView>("List/Scroll View");
		uiGrid = uiScrollView.transform.FindComponent<UIGrid>("Grid");
		messageObject = room.FindGameObject("List/Message");
		conditionButton = room.FindComponent<UIButton>("ConfigButton");
		passwordButton = room.FindComponent<UIButton>("PassButton");
	}
	
	private void PrepareEvent() {
		// AddTo(this) ties these subscriptions to the component's lifetime rather than to one
		// prepare cycle.
		conditionButton.OnClickAsObservable()
			.Subscribe(_ => OnClickCondition())
			.AddTo(this);
		
		passwordButton.OnClickAsObservable()
			.Subscribe(_ => OnClickPassword())
			.AddTo(this);
	}
	
	private void JoinLobbyAsync() {
		// The loading indicator is shown on subscribe and hidden when the coroutine completes or
		// errors.
		Observable.FromCoroutine(JoinLobbyAsCoroutine)
			.DoOnSubscribe(() => LoadingManager.Instance.Show(LoadingType.Communication))
			.DoOnTerminate(() => LoadingManager.Instance.Hide())
			.Subscribe()
			.AddTo(eventResources);
	}

	private System.Collections.IEnumerator JoinLobbyAsCoroutine() {
		yield return PrepareRoomListAsCoroutine();
	}

	/// <summary>
	/// The same fetch as JoinLobbyAsync but without the loading indicator, so the old rows stay on
	/// screen until the new ones replace them.
	/// </summary>
	private void PrepareRoomListAsync() {
		Observable.FromCoroutine(PrepareRoomListAsCoroutine)
			.Subscribe()
			.AddTo(eventResources);
	}

	private System.Collections.IEnumerator PrepareRoomListAsCoroutine() {
		var multiRoomRequest = condition.CreateRoomListRequest();

		// ToYieldInstruction lets the coroutine wait here until the response arrives.
		var messageResponse = multiRoomRequest.StartWithAsObservable<API.MultiRoomListResponse>().ToYieldInstruction();

		yield return messageResponse;

		// ルームリスト
		if (messageResponse.Result.RoomList.IsBlank()) {
			// An empty list clears the old rows, shows the message and stops before any asset
			// fetch.
			TeardownListItem();

			messageObject.SetActive(true);
			yield break;
		}

		// Only rooms with a free seat are kept: 3 of 4 stays, 4 of 4 is dropped. If every room is
		// full, PrepareListItem gets an empty list and shows the message.
		var roomList = messageResponse.Result.RoomList
			.Where(multiRoom => {
				bool isNotFull = multiRoom.MaxPlayerCount > multiRoom.PlayerCount;

				return isNotFull;
			})
			.Select(multiRoom => new MultiRoom(multiRoom))
			.ToList();

		// 先行リソースロード
		foreach (var multiRoom in roomList) {
			// Bundles are queued so that the single FetchAsObservable call below downloads them
			// before the rows call LoadSprite.
			ResourceService.Instance.WillFetch(multiRoom.HostLeaderUnit.IconAssetBundlePath);
			if (multiRoom.Response.Degree != null) {
				var degree = new Degree(multiRoom.Response.Degree);
				ResourceService.Instance.WillFetch(degree.AssetBundlePath);
			}
		}
		
		yield return ResourceService.Instance.FetchAsObservable().ToYieldInstruction();

		// Old rows are removed only after the fetch finishes, so the list stays visible while
		// loading.
		TeardownListItem();
		PrepareListItem(roomList);
	}

	private void PrepareListItem(List<MultiRoom> multiRooms) {
		// The prefab is loaded once and reused for every row.
		var prefab = Resources.Load<GameObject>(ROOM_LIST_ITEM_PATH);
		foreach (var multiRoom in multiRooms) {
			var itemObject = NGUITools.AddChild(uiGrid.gameObject, prefab);
			var listItem = itemObject.GetComponent<RoomListItem>();
			listItem.Prepare(multiRoom);
			listItem.SetOnClick((_multiRoom) => {
				OnClickListItem(_multiRoom);
			});
		}

		// The grid is laid out again after the rows are added, and the scroll view returns to its
		// start.
		uiGrid.Reposition();
		uiScrollView.ResetPosition();

		// 項目がない場合のメッセージ表示
		var hasRoom = uiGrid.GetChildList().Count > 0;
		messageObject.SetActive(!hasRoom);
	}

	private void TeardownListItem() {
		uiGrid.GetChildList().ForEach(child => {
			// Destroy is deferred to the end of the frame, so detaching keeps the dying rows out
			// of the next GetChildList count and layout.
			child.parent = null;
			Destroy(child.gameObject);
		});
	}

	private void TeardownCore() {
		// The null check makes teardown followed by OnDestroy harmless.
		if (eventResources != null) {
			eventResources.Dispose();
			eventResources = null;
		}
	}

	private void OnClickUpdateButton() {
		PrepareRoomListAsync();
	}

	private void OnClickListItem(MultiRoom multiRoom) {

		// All units are reloaded first so that the limit checks below use current counts.
		SingletonMonoBehaviour<UserService>.Instance.FetchAllUnits()
			.Done(() => {
				// 確認
				if (SingletonMonoBehaviour<UserService>.Instance.IsUnitListExceeded) {
					SelectPopup.UnitLimitAlertPopup();
					return;
				}
				
				// 確認
				if (SingletonMonoBehaviour<UserService>.Instance.IsRegaliaListExceeded) {
					SelectPopup.RegaliaLimitAlertPopup();
					return;
				}
				
				// The detail page gets the room's guest parameter built in MultiRoom.
				ShowRoomDetailPage(multiRoom.Parameter);
			})
			;
	}

	private void OnClickCondition() {
		var page = RoomSearchPage.Create();
		// The popup's result replaces the condition, and the list is fetched again with it.
		page.OpenAsync(condition)
			.Subscribe(_popup => {
				// itemData変更
				condition = _popup.Condition;
				PrepareRoomListAsync();
			})
			.AddTo(eventResources);
	}
		
	private void OnClickPassword() {
		PasswordPopup.OpenInputPopup()
			.Done(password => {
				// The entered password is stored in the condition, so the refetch and later
				// fetches send it.
				condition.HashPassword = password;
				PrepareRoomListAsync();
			});
	}

	private void ShowRoomDetailPage(RoomParameter parameter) {
		// Prepare runs on the page that the transition emits.
		var transition = Page.GoToNextPage<RoomDetailPage>("Quest/Prefabs/Multi", "NewMultiLobbyPanel");

		transition.Subscribe(page => {
			page.Prepare(parameter);
		});
	}

	/// <summary>
	/// An event chapter gets its event background and BGM, and a main-story chapter gets its area
	/// background with the my-page BGM. An unknown quest, a missing stage or any other chapter type
	/// falls back to the multiplayer defaults.
	/// </summary>
	private void SetPageBackgroundAndBgm() {
		// 指定クエストID設定
		int questId = condition.QuestId;
		
		var useBg = false;

		if (SingletonMonoBehaviour<UserService>.Instance.QuestMap.ContainsKey (questId)) {
			API.QuestMasterDataResponse dataResponse = SingletonMonoBehaviour<UserService>.Instance.QuestMap [questId];

			Stage stage = null;
			if (dataResponse != null) {
				if (SingletonMonoBehaviour<UserService>.Instance.StageMap.ContainsKey (dataResponse.StageId)) {
					stage = SingletonMonoBehaviour<UserService>.Instance.StageMap [dataResponse.StageId];
				}
			}

			if (stage != null) {
				// stageが存在して、イベントクエストだったらバナー表示
				if (stage.Area.Chapter.IsEvent) {
					useBg = true;
					UseEventBackground(stage.Area.ChapterId);
					UseEventBgm(stage.Area.ChapterId);
				// stageが存在して、メインストーリーだったらマイページBGMを使用
				} else if (stage.Area.Chapter.IsMainStory) {
					useBg = true;
					UseQuestBackground(stage.Area, true);
					UseBGM(PageBgm.MyPage);
				}
			}
		}
			
		// それ以外はマルチバナー表示
		if (!useBg) {
			UseBackground("Quest/MultiBG");
			UseBGM(PageBgm.MultiBgm);
		}

	}

	private void OnDestroy() {
		// Disposes the subscriptions if the object is destroyed without a teardown.
		TeardownCore();
	}

	// マルチルームリストをもらい、ルームリストアイテムを生成する
	public class MultiRoom {
		/// <summary>
		/// Quest and Stage stay null when the quest id or its stage id is missing from the user's
		/// maps; RoomListItem checks for those nulls.
		/// </summary>
		public MultiRoom(API.MultiRoomResponse response) {
			Response = response;
			HostLeaderUnit = Hero.Create(response.HostUser.LeaderUnit);
			Parameter = RoomParameter.Guest(response);
			var questId = Parameter.QuestId;
			if (SingletonMonoBehaviour<UserService>.Instance.QuestMap.ContainsKey(questId)) {
				Quest = SingletonMonoBehaviour<UserService>.Instance.QuestMap[questId];
			}
			if (Quest != null && SingletonMonoBehaviour<UserService>.Instance.StageMap.ContainsKey(Quest.StageId)) {
				Stage = SingletonMonoBehaviour<UserService>.Instance.StageMap[Quest.StageId];
			}
		}

		public MultiRoomResponse Response { get; set; }
		public Unit HostLeaderUnit { get; set; }
		public QuestMasterDataResponse Quest { get; private set; }
		public Stage Stage { get; private set; }
		public RoomParameter Parameter { get; set; }
	}
}
