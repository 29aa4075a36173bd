/*
 * Shows the helper selection list for one quest. The list holds friends and guests fetched from
 * the server, or, while the stage has NPCs and has not been cleared on any difficulty, only the
 * stage's NPCs for that quest. Prepare sets header, background and music by chapter kind, then
 * PrepareCompanions runs friend fetch, guest fetch and list building in sequence; failed requests
 * still resolve their deferred, so the chain continues. Tapping a row pushes this page on the
 * stack and opens party selection with that companion. Fetched lists persist on the page and are
 * refetched only on reload, and the scroll position survives teardown.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using UniLinq;
using Promises;

/// <summary>
/// クエストに助っ人フレンドを選んでいくダイアログ class
/// </summary>
public class FriendSelectPage : Page {
	///表示する Friend の最大数を返す
	public static readonly int DISPLAY_FRIEND_MAX = 10;
	///表示する Guest の最大数を返す
	public static readonly int DISPLAY_GUEST_MAX = 5;


	///<summary>
	///NPCを表示する
	///</summary>
	private bool WillShowNPC {
		// For example, a stage with NPCs that has never been cleared returns true; once it is
		// cleared on any difficulty, the normal friend and guest list is used.
		get { return stage.HasNpc && !stage.IsCleardAnyDifficulty; }

	}


	///サーバから渡される Quest Model
	private API.QuestMasterDataResponse quest;
	///サーバから渡される Stage Model
	private Stage stage;
	/// サーバから渡される Friend モデルのリスト 
	private List<Friend> friendList;
	/// サーバから渡される Guest モデルのリスト 
	private List<Guest> guestList;
	/// クエストに紐づいた NPC モデルのリスト 
	private List<NonPlayerCharacter> npcList;
	/// リストの表示位置
	private float scrollPosition;
	/// スクロールビュー
	UIScrollView uiScrollView;
	/// グリッド
	UIGrid uiGrid;
	/// スクロールバー
	UIScrollBar uiScrollBar;
	/// アイテムのプレハブ
	GameObject friendSelectItemPrefab;


	public FriendSelectPage() : base() {
	}

	/// <summary>
	/// questIdに紐づいた quest の情報の表示に使うデータを準備する
	/// </summary>
	/// <param name="questId">Quest id.</param>
	public void Prepare(int questId) {
		quest = UserService.Instance.QuestMap[questId];
		stage = UserService.Instance.StageMap[quest.StageId];
		// Fresh empty lists force the first fetches, because PrepareFriends and PrepareGuests skip
		// requests only when their list is non-empty.
		friendList = new List<Friend>();
		guestList = new List<Guest>();
		Prepare();
	}


	public override void Prepare() {
		PerformanceService.Instance.WasteEnergy(this);
		UseSubHeader("助っ人選択");

		if (stage.Area.Chapter.IsMulti) {
			UseBackground("Quest/MultiBG");
			UseBGM(PageBgm.MultiBgm);
		}
		else if (UserService.Instance.IsEventChapter(stage.Area.ChapterId)) {
			var context = UserService.Instance.GetEventByChapter(stage.Area.ChapterId);
			UseEventBackground(context.EventBackgroundName);
			UseBGM(context.EventBgmName);
		}
		else {
			UseQuestBackground(UserService.Instance.AreaMap[stage.Master.AreaId], true);
		}

		PrepareCommon();
		PrepareCache();
		PreparePart();
		Prepared();
		Enable();

		// npcList must be set before PrepareCompanions runs, because bundle preparation and list
		// building read it.
		if (WillShowNPC) {
			PrepareNPC();
		}

		PrepareCompanions()
			.Always(() => {
				SlideInAll().Done(() => {
					PerformanceService.Instance.RestituteEnergy(this);
				});
			});
	}


	public override void Teardown() {
		SlideOutAll()
			.Done(() => {
				// Only a positive value on a scrollable list is stored; PrepareCompanionList
				// resets it to zero after restoring.
				if (uiScrollBar.value > 0f && uiScrollView.shouldMoveVertically) {
					scrollPosition = uiScrollBar.value;
				}
				TeardownList();
				Disable();
			});
	}


	private void PrepareCache() {
		uiScrollView = transform.Find("ListTween/List/Scroll View").GetComponent<UIScrollView>();
		uiScrollBar = transform.Find("ListTween/List/Scroll Bar").GetComponent<UIScrollBar>();
		uiGrid = uiScrollView.transform.Find("grid").GetComponent<UIGrid>();
		friendSelectItemPrefab = Resources.Load<GameObject>("Quest/Prefabs/FriendSelectItem");
	}


	private void PreparePart() {
		var obj = transform.Find("ListTween").gameObject;
		AddPart(obj, transform.TransformPoint(new Vector3(1000f, 0f, 0f)), transform.TransformPoint(Vector3.zero));
	}


	private void PrepareNPC() {
		// クエストに紐づいた NPC の一覧を絞り込む
		npcList = stage.NpcList.Where(npc => npc.QuestId == quest.Id).ToList();
		UserService.Instance.SetNpcList(npcList);
	}


	/// <summary>
	/// 更新ボタンと戻るボタンの表示を設定する
	/// </summary>
	private void PrepareCommon() {
		// Reload is offered only when the friend and guest list is shown, not the NPC list.
		if (WillShowNPC == false) {
			UseUpdateButton(OnUpdateClick);
		}
		// With no page on the stack to return to, the back button is hidden.
		if (stack.Count == 0) {
			HideBackButton();
		}
	}


	/// <summary>
	/// ページ表示に必要なAssetBundleの読み込みを行う準備処理
	/// </summary>
	protected override void PrepareAssetBundleCore() {
		// フレンドのアイコンにLvを表示させるのでHelperUnitを取得する処理をしておく
		foreach (Friend friend in friendList) {
			Unit tmpUnit = friend.GenerateHelperUnit(1);
			ResourceService.Instance.WillFetch(tmpUnit.IconAssetBundlePath);
			// Title bundles are queued too: friends supply them through PlayerInformation, guests
			// directly.
			ResourceService.Instance.WillFetch(friend.PlayerInformation.Degree.AssetBundlePath);
		}

		foreach (Guest guest in guestList) {
			Unit tmpUnit = guest.GenerateHelperUnit(1);
			ResourceService.Instance.WillFetch(tmpUnit.IconAssetBundlePath);
			ResourceService.Instance.WillFetch(guest.Degree.AssetBundlePath);
		}

		// NPC
		if (WillShowNPC && npcList != null) {
			foreach (NonPlayerCharacter npc in npcList) {
				Unit tmpUnit = npc.GenerateHelperUnit(1);
				ResourceService.Instance.WillFetch(tmpUnit.IconAssetBundlePath);
			}
		}
	}


	/// <summary>
	/// Guest 準備処理
	/// </summary>
	/// <param name="isReload">If set to <c>true</c> is reload.</param>
	private Deferred PrepareGuests(bool isReload = false) {
		Deferred deferred = new Deferred();
		// Cached guests are reused unless reloading; an empty list always triggers a request.
		if (guestList.Count > 0 && isReload == false) {
			deferred.Resolve();
			return deferred;
		}
		guestList.Clear();
		var requester = new API.Requester();
		var guestsRequest = new API.GuestsRequest();
		// お試し者は無条件でリクエストする
		requester.Add(guestsRequest).Done((API.Response res) => {
			UserService.Instance.PrepareGuests(res as API.GuestsResponse);
			guestList = FilterGuests();
			// When the stage restricts players and fewer than five guests pass the filter, a
			// second request asks for guests matching the condition, adds them and filters again;
			// for example, three matching guests trigger it, five do not.
			if (stage.HasPlayCondition && guestList.Count < FriendSelectPage.DISPLAY_GUEST_MAX) {
				PlayStageCondition psc = stage.PlayStageCondition;
				int[] parameters = GetGuestRequestParams(psc);
				guestsRequest.TypeId = parameters[0];
				guestsRequest.Value = parameters[1];
				requester
					.Add(guestsRequest)
					.Done((_res) => {
						UserService.Instance.AddGuestsFromResponse(_res as API.GuestsResponse);
						guestList = FilterGuests();
					})
					.Fail((_res) => {
						// A failed second request only logs; Always still resolves, so the first
						// filtered list stays.
						Debug.Log((_res as API.ErrorResponse).Message);
					})
					.Always(() => {
						deferred.Resolve();
					});
				requester.Start();
			}
			else {
				deferred.Resolve();
			}
		}).Fail((API.Response res) => {
			// A failed first request still resolves, leaving guestList empty because it was
			// cleared above.
			deferred.Resolve();
		});
		requester.Start();
		return deferred;
	}


	/// <summary>
	/// 取得済みの companion 情報を使って List のアイテムを生成する
	/// </summary>
	private Deferred PrepareCompanionList() {
		Deferred deferred = new Deferred();

		PrepareAssetBundle()
			.Done(() => {
				// Old rows are destroyed before new ones are added, so a reload does not duplicate
				// entries.
				TeardownList();

				// NPC mode shows only NPCs; otherwise friends come first, then guests.
				if (WillShowNPC) {
					PrepareListCore<NonPlayerCharacter>(npcList);
				}
				else {
					PrepareListCore<Friend>(friendList);
					PrepareListCore<Guest>(guestList);
				}
				uiGrid.Reposition();
				uiScrollView.ResetPosition();
				// 再読み込みなどの場合、位置を記憶しておいて再現させる
				if (this.scrollPosition != 0 && uiScrollView.shouldMoveVertically) {
					uiScrollView.MovePositionY(scrollPosition);
					scrollPosition = 0f;
				}

				deferred.Resolve();
			});

		// "Attention" ノードはNPC選択中のみ表示
		bool flg = (WillShowNPC && stage.Id == Stage.CHOICE_OF_LIZA_OR_GAJERU_ID);
		// Set at once, before the bundle load completes; it is shown only in NPC mode on that one
		// stage id.
		transform.Find("ListTween/Attention").gameObject.SetActive(flg);

		return deferred;
	}


	private void PrepareListCore<T>(List<T> companionList) where T : Companion {
		foreach (T companion in companionList) {
			var item = NGUITools.AddChild(uiGrid.gameObject, friendSelectItemPrefab);
			var selectItem = item.GetComponent<FriendSelectItem>();

			selectItem.Prepare(companion, quest);

			// The delegate targets OnCompanionClick by name, and its first parameter is bound to
			// this companion, so each row passes its own companion; both buttons share it.
			var method = new EventDelegate(this, "OnCompanionClick");
			var param = method.parameters[0];
			param.value = companion;
			selectItem.friendButton.onClick.Add(method);
			selectItem.unitListItemButton.onClick.Add(method);
		}
	}


	private void TeardownList() {
		// Rows are found through their UIDragScrollView components, and each such object under the
		// grid is destroyed.
		foreach (UIDragScrollView dragComponent in uiGrid.GetComponentsInChildren<UIDragScrollView>()) {
			NGUITools.Destroy(dragComponent.gameObject);
		}
	}


	public void OnCompanionClick(Companion companion) {
		// Pushed before teardown, so returning from party selection restores this page.
		Page.stack.Push(this);
		Teardown();

		var anchor = new Anchor(0, 193, 0, -193);
		var transform = Page.PreparePrefab("Party/Prefabs", "PartySelect", Page.manager.L2Object, anchor);
		var page = transform.GetComponent<PartySelectPage>();
		page.Prepare(companion, quest.Id, true);
	}


	public void OnUpdateClick() {
		LoadingManager.Instance.Show(LoadingType.Communication);
		// Forces friends and guests to be refetched; the loading indicator hides once the chain
		// settles.
		PrepareCompanions(true)
			.Always(() => LoadingManager.Instance.Hide());
	}


	/// <summary>
	/// Friend 準備処理
	/// </summary>
	/// <param name="isReload">If set to <c>true</c> is reload.</param>
	private Deferred PrepareFriends(bool isReload = false) {
		Deferred deferred = new Deferred();
		if (friendList.Count > 0 && isReload == false) {
			deferred.Resolve();
			return deferred;
		}
		friendList.Clear();
		API.Requester r1 = new API.Requester();
		API.FriendsRequest req1 = new API.FriendsRequest();
		// The request count is DISPLAY_FRIEND_MAX, which is ten.
		req1.Count = FriendSelectPage.DISPLAY_FRIEND_MAX;
		r1
			.Add(req1)
			.Done((API.Response res) => {
				UserService.Instance.PrepareFriends(res as API.FriendsResponse);
				friendList = FilterFriends();
			})
			.Fail((API.Response res) => {
				
			})
			.Always(() => {
				// Resolves after success or failure; on failure friendList stays empty, because it
				// was cleared above.
				deferred.Resolve();
			});
		r1.Start();
		return deferred;
	}


	/// <summary>
	/// UserService.Friends に紐づいている情報から条件に合致する物をListにして戻す
	/// </summary>
	/// <returns>The friends.</returns>
	private List<Friend> FilterFriends() {
		if (stage.HasPlayCondition) {
			PlayStageCondition psc = stage.PlayStageCondition;
			return UserService.Instance.Friends.Where(friend => friend.MeetsPlayStageCondition(psc)).ToList();
		}
		else {
			return UserService.Instance.Friends.ToList();
		}
	}


	private IEnumerable<Guest> GetAvailableGuests() {
		if (stage.HasPlayCondition) {
			var psc = stage.PlayStageCondition;
			return UserService.Instance.Guests.Where(guest => guest.MeetsPlayStageCondition(psc));
		}
		else {
			return UserService.Instance.Guests;
		}
	}


	/// <summary>
	/// UserService.Guest に紐づいている情報から条件に合致する物をListにして戻す
	/// </summary>
	/// <returns>The guest.</returns>
	private List<Guest> FilterGuests() {
		// Keeps at most DISPLAY_GUEST_MAX entries; for example, eight available guests yield the
		// first five.
		return GetAvailableGuests().Take(DISPLAY_GUEST_MAX).ToList();
	}


	/// <summary>
	/// Guest 追加リクエストの種別と値を返す
	/// </summary>
	/// <param name="playStageCondition">Play stage condition.</param>
	private int[] GetGuestRequestParams(PlayStageCondition playStageCondition) {
		Guest.SampleType sampleType = Guest.SampleType.Default;
		int value = 0;
		// HasAttributeCondition と HasRealmCondition が両立した場合、Realm Condition が優先され、Attribute Condition は無視される
		if (playStageCondition.HasAttributeCondition) {
			sampleType = Guest.SampleType.Attribute;
			value = playStageCondition.AttributeId;
		}
		if (playStageCondition.HasRealmCondition) {
			sampleType = Guest.SampleType.Realm;
			value = playStageCondition.RealmId;
		}
		// Returned as [sample type, value]; with neither condition, it is Default and 0.
		return new int[] { (int)sampleType, value };
	}


	private Promise PrepareCompanions(bool isReload = false) {
		Deferred deferred = new Deferred();
		// The returned promise resolves only after the list is rebuilt, since each step starts in
		// the previous step's Done.
		PrepareFriends(isReload).Done(() => {
			PrepareGuests(isReload).Done(() => {
				PrepareCompanionList().Done(() => {
					deferred.Resolve();
				});
			});
		});
		return deferred;
	}


	public static FriendSelectPage Show(int questId) {
		var anchor = new Anchor(0, 193, 0, -193);
		var transform = Page.PreparePrefab("Quest/Prefabs", "FriendSelect", Page.manager.L2Object, anchor);
		var page = transform.GetComponent<FriendSelectPage>();
		page.Prepare(questId);
		return page;
	}

}
