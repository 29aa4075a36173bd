using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;
using UniRx;

/// <summary>
/// マルチのロビー（ルームの中）. ホストはルームを作り、ゲストは既存のルームに入る.
/// 参加者・各自の選んだユニットを表示し、ゲストは準備完了、ホストはクエスト開始を行う.
/// </summary>
public class RoomDetailPage : ObservablePage {

	private MatchingItem matchingItem;
	private MultiPartyItem partyItem;
	private UIButton readyButton;
	private UILabel readyButtonLabel;
	private UIButton startButton;

	private CompositeDisposable eventResources;
	private RoomParameter parameter;
	private bool isJoinFailed;

	public RoomModel RoomModel { get; private set; }

	public void Prepare(RoomParameter parameter) {
		this.parameter = parameter;
		Prepare();
	}

	protected override void PrepareOnce() {
		UseSubHeader("マルチロビー");
		UseSubFooter();

		PrepareCache();
		PrepareEvent();

		OnPrepareAsObservable()
			.Subscribe(_ => {
				eventResources = new CompositeDisposable();
				UseBackground("Quest/MultiBG");
				UseBGM(PageBgm.MultiBgm);

				RoomModel = new RoomModel(parameter);
				RoomModel.OnLocalPartyChangeAsObservable()
					.Subscribe(__ => OnLocalPartyChanged())
					.AddTo(eventResources);

				EnterRoomAsync();
			});

		OnTeardownAsObservable()
			.Subscribe(_ => TeardownCore());
	}

	private void PrepareCache() {
		matchingItem = transform.FindComponent<MatchingItem>("Matching");
		partyItem = transform.FindComponent<MultiPartyItem>("Party");
		readyButton = transform.FindComponent<UIButton>("ReadyButton");
		readyButtonLabel = readyButton.transform.FindComponent<UILabel>("Label");
		startButton = transform.FindComponent<UIButton>("StartButton");
	}

	private void PrepareEvent() {
		readyButton.OnClickAsObservable()
			.Subscribe(_ => OnClickReady())
			.AddTo(this);

		startButton.OnClickAsObservable()
			.Subscribe(_ => OnClickStart())
			.AddTo(this);
	}

	//-------------------------
	// 入室
	//-------------------------

	private void EnterRoomAsync() {
		Observable.FromCoroutine(EnterRoomAsCoroutine)
			.DoOnSubscribe(() => LoadingManager.Instance.Show(LoadingType.Communication))
			.DoOnTerminate(() => LoadingManager.Instance.Hide())
			.Subscribe()
			.AddTo(eventResources);
	}

	private System.Collections.IEnumerator EnterRoomAsCoroutine() {
		// 入れずに戻る時にロビーから戻れるよう、ロビーが表示中のページになるのを待つ
		yield return null;

		PhotonNetwork.player.name = RoomModel.LocalUserId;
		isJoinFailed = false;
		if (!PhotonNetwork.connected) {
			PhotonNetwork.PhotonServerSettings.ServerAddress = Setting.Instance.PhotonHost;
			PhotonNetwork.ConnectUsingSettings(Setting.Instance.PhotonClientVersion);
		}
		while (!PhotonNetwork.insideLobby && !isJoinFailed) {
			yield return null;
		}

		if (RoomModel.IsHost) {
			// サーバーにルームを登録してIDをもらう
			var requester = new API.Requester();
			parameter.RegisterCreateRoomRequest(requester);
			var create = requester.StartAsObservable().ToYieldInstruction(false);
			yield return create;
			if (create.HasError) {
				Page.GoBackPage();
				yield break;
			}

			if (!PhotonNetwork.CreateRoom(parameter.RoomId, CreateRoomOptions(), TypedLobby.Default)) {
				Popup.Instance.Message("ルームを作成できませんでした。");
				Page.GoBackPage();
				yield break;
			}
		} else {
			// 部屋が見つからなければ入れない
			bool isFound = PhotonNetwork.GetRoomList().Any(room => room.name == parameter.RoomId && room.playerCount < room.maxPlayers);
			if (!isFound) {
				Popup.Instance.Message("ルームが見つかりませんでした。\n解散したか、満員になった可能性があります。");
				Page.GoBackPage();
				yield break;
			}
			PhotonNetwork.JoinRoom(parameter.RoomId);
		}

		while (!PhotonNetwork.inRoom) {
			if (isJoinFailed) {
				Popup.Instance.Message("ルームが見つかりませんでした。\n解散したか、満員になった可能性があります。");
				Page.GoBackPage();
				yield break;
			}
			yield return null;
		}

		OnEnterRoom();
	}

	private RoomOptions CreateRoomOptions() {
		var selectedUnitIds = Enumerable.Repeat(RoomModel.DUMMY_UNIT_ID, RoomParameter.MAX_UNIT_COUNT).ToArray();
		var options = new RoomOptions();
		options.maxPlayers = (byte)parameter.PlayerCount;
		options.customRoomProperties = new Hashtable {
			{ RoomPropertyKey.RoomId, parameter.RoomId },
			{ RoomPropertyKey.QuestId, parameter.QuestId },
			{ RoomPropertyKey.PlayerCount, (int)parameter.PlayerCount },
			{ RoomPropertyKey.PlayStyle, (int)parameter.PlayStyle },
			{ RoomPropertyKey.PartyRecruit, (int)parameter.PartyRecruit },
			{ RoomPropertyKey.BattleSpeed, (int)parameter.BattleSpeed },
			{ RoomPropertyKey.Password, parameter.Password },
			{ RoomPropertyKey.IsFriendOnly, parameter.IsFriendOnly },
			{ RoomPropertyKey.IsGuildOnly, parameter.IsGuildOnly },
			{ RoomPropertyKey.IsPrivate, parameter.IsPrivate },
			{ RoomPropertyKey.RoomState, (int)RoomState.Waiting },
			{ RoomPropertyKey.PlayerIds, new string[0] },
			{ RoomPropertyKey.SelectedUnitIds, selectedUnitIds },
		};
		return options;
	}

	private void OnEnterRoom() {
		RoomModel.RoomState = RoomState.Waiting;

		matchingItem.Prepare();
		partyItem.Prepare();
		readyButton.gameObject.SetActive(!RoomModel.IsHost);
		startButton.gameObject.SetActive(RoomModel.IsHost);

		PhotonPropertyUtil.SetPlayerCustomProperty("IsReady", false, false);
		PhotonPropertyUtil.SetPlayerCustomProperty(RoomPropertyKey.SelectedUnitIds, RoomModel.SelectedUnitIds, true);

		// ここから先はPhotonの通知で表示を更新する
		RoomModel.IsLocalUserJoined = true;
		if (RoomModel.IsHost) {
			RoomModel.AddPlayer(PhotonNetwork.player);
		}

		RefreshView();
		if (!RoomModel.IsHost) {
			FetchPlayerUnits();
		}
	}

	//-------------------------
	// Photonからの通知
	//-------------------------

	void OnFailedToConnectToPhoton(DisconnectCause cause) {
		isJoinFailed = true;
	}

	void OnPhotonJoinRoomFailed(object[] codeAndMsg) {
		isJoinFailed = true;
	}

	void OnPhotonPlayerConnected(PhotonPlayer player) {
		if (RoomModel == null || !RoomModel.IsHost) return;
		RoomModel.AddPlayer(player);
		FetchPlayerUnits();
	}

	void OnPhotonPlayerDisconnected(PhotonPlayer player) {
		if (RoomModel == null || !RoomModel.IsHost) return;
		RoomModel.RemovePlayer(player);
	}

	void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps) {
		if (RoomModel == null || !RoomModel.IsLocalUserJoined) return;
		var player = (PhotonPlayer)playerAndUpdatedProps[0];
		if (RoomModel.IsHost) {
			// 選んだユニットをルームの並びに反映する
			RoomModel.AddPlayer(player);
		}
		RefreshView();
	}

	void OnPhotonCustomRoomPropertiesChanged(Hashtable propertiesThatChanged) {
		if (RoomModel == null || !RoomModel.IsLocalUserJoined) return;
		RefreshView();
		if (RoomModel.IsHost) return;
		// ゲストは並びに加わったプレイヤーのユニットを取り、ホストがクエストを始めたら続いて始める
		if (RoomModel.PlayerOrderList.Any(userId => !RoomModel.PlayerUnitsMap.ContainsKey(userId))) {
			FetchPlayerUnits();
		}
		if (propertiesThatChanged.GetValue(RoomPropertyKey.RoomState, (int)RoomState.Waiting) == (int)RoomState.Playing) {
			StartQuest();
		}
	}

	//-------------------------
	// 表示
	//-------------------------

	/// <summary>
	/// ルームのプロパティから参加順とユニットの並びを取り直して表示する.
	/// </summary>
	private void RefreshView() {
		var room = PhotonPropertyUtil.RoomCustomProperties;

		var playerIds = room.GetValue(RoomPropertyKey.PlayerIds, new string[0]);
		RoomModel.PlayerOrderList.Clear();
		RoomModel.PlayerOrderList.AddRange(playerIds);

		var selectedUnitIds = room.GetValue(RoomPropertyKey.SelectedUnitIds, new string[0]);
		for (int i = 0; i < RoomModel.MultiUnits.Count; i++) {
			var unitId = selectedUnitIds.ElementAtOrDefault(i);
			Unit unit;
			if (string.IsNullOrEmpty(unitId) || !RoomModel.AllUnitMap.TryGetValue(unitId, out unit)) {
				unit = DummyUnit.SharedUnit;
			}
			RoomModel.MultiUnits[i] = unit;
		}
		RoomModel.RoomState = (RoomState)room.GetValue(RoomPropertyKey.RoomState, (int)RoomState.Waiting);

		matchingItem.SetOtherPlayers(PhotonNetwork.playerList);
		matchingItem.ApplySelectPartyUnit();
		matchingItem.SetReady(RoomModel.IsReady);
		partyItem.SetPlayerNameLabel();
		partyItem.UpdateView(RoomModel.MultiUnits);
		partyItem.UpdateUnitAnimation();
		readyButtonLabel.text = RoomModel.IsReady ? "準備解除" : "準備完了";

		RoomModel.OnMultiUnitsChangeNotifer.OnNext(UniRx.Unit.Default);
	}

	/// <summary>
	/// 他のプレイヤーのユニットと称号をサーバーから取る.
	/// </summary>
	private void FetchPlayerUnits() {
		var userIds = RoomModel.PlayerOrderList.Where(userId => userId != RoomModel.LocalUserId).ToList();
		if (userIds.Count == 0) {
			return;
		}

		var request = new API.MultiUnitListRequest();
		request.UserIds = userIds.Select(userId => (object)userId).ToList();
		request.StartWithAsObservable<API.MultiUnitListResponse>()
			.Subscribe(response => {
				foreach (var user in response.MultiUsers) {
					var units = new Dictionary<string, Unit>();
					foreach (var unitResponse in user.Units) {
						var unit = Hero.Create(unitResponse);
						units[unit.Id] = unit;
						RoomModel.AllUnitMap[unit.Id] = unit;
					}
					RoomModel.PlayerUnitsMap[user.UserId] = units;
					if (user.Degree != null) {
						RoomModel.PlayerDegreeMap[user.UserId] = new Degree(user.Degree);
					}
				}
				RefreshView();
			})
			.AddTo(eventResources);
	}

	private void OnLocalPartyChanged() {
		PhotonPropertyUtil.SetPlayerCustomProperty(RoomPropertyKey.SelectedUnitIds, RoomModel.SelectedUnitIds, true);
		matchingItem.ResetLocalPartySelected();
		matchingItem.ApplySelectPartyUnit();
	}

	//-------------------------
	// ボタン
	//-------------------------

	private void OnClickReady() {
		if (!RoomModel.IsLocalUserJoined) return;
		PhotonPropertyUtil.SetPlayerCustomProperty("IsReady", !RoomModel.IsReady, true);
	}

	private void OnClickStart() {
		if (!RoomModel.IsLocalUserJoined) return;

		if (!RoomModel.AllPlayerJoined) {
			Popup.Instance.Message("参加者がそろっていません。");
			return;
		}
		if (!RoomModel.AllGuestReady) {
			Popup.Instance.Message("準備ができていない参加者がいます。");
			return;
		}
		if (!QuestStartHelper.HasEnoughStamina(RoomModel.Quest)) {
			QuestStartHelper.ConfirmCureStamina(this);
			return;
		}

		StartQuest();
	}

	/// <summary>
	/// クエストを始めてバトルへ. ホストが始めるとルームはバトル中になり、ゲストはそれを受けて始める.
	/// </summary>
	private void StartQuest() {
		var request = RoomModel.CreateMultiQuestStartRequest();
		request.StartWithAsObservable<API.MultiQuestStartResponse>()
			.Subscribe(response => {
				if (RoomModel.IsHost) {
					PhotonPropertyUtil.SetRoomCustomProperty(RoomPropertyKey.RoomState, (int)RoomState.Playing, true);
				}
				RoomModel.RoomState = RoomState.Playing;

				SingletonMonoBehaviour<UserService>.Instance.UpdateFromResponse(response.Updates);
				var data = new MultiQuestProgressData(request, response, parameter);
				data.SaveQuestStartParameter();

				SingletonMonoBehaviour<LoadingManager>.Instance.Show(LoadingType.Tips);
				var controller = (MyPageController)SingletonMonoBehaviour<GameKit.LocateService>.Instance.GetCurrentController();
				controller.SwitchBattle(QuestStartHelper.ToControllerParameter(data));
			})
			.AddTo(eventResources);
	}

	//-------------------------
	// 退室
	//-------------------------

	private void TeardownCore() {
		if (eventResources != null) {
			eventResources.Dispose();
			eventResources = null;
		}

		if (RoomModel == null) {
			return;
		}

		bool isPlaying = RoomModel.RoomState == RoomState.Playing;
		if (RoomModel.IsLocalUserJoined) {
			matchingItem.Teardown();
			partyItem.Teardown();
		}
		if (!isPlaying && PhotonNetwork.inRoom) {
			PhotonNetwork.LeaveRoom();
		}
		RoomModel.Teardown();
		RoomModel = null;
	}

	private void OnDestroy() {
		TeardownCore();
	}
}
