using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Xunit;
using Program = Player.Program;

namespace Game.Tests
{
	/// <summary>Multi rooms from the my page: the host's settings and room, the room list and its search, the lobby as both members
	/// see it; the second member is a second client of the same Photon stand-in cloud, driven by the test.</summary>
	[Collection("Game")]
	public class MultiTests : System.IDisposable
	{
		const string Top = "Title/L2/MultiTopPanel/AreaAnchor/Tween/";
		const string Rooms = "Title/L2/MultiRoomListPanel/MultiRoomList/";
		const string Lobby = "Title/L2/NewMultiLobbyPanel/";

		readonly GameFixture game;
		readonly PhotonClient guest = new PhotonClient();
		readonly PhotonClient third = new PhotonClient();

		public MultiTests(GameFixture game)
		{
			this.game = game;
			QuestTests.StartNewPlayer(game);
		}

		public void Dispose()
		{
			foreach (var client in new[] { guest, third, PhotonClient.Game }) {
				using (client.Use()) {
					PhotonNetwork.Disconnect();
				}
			}
		}

		static void Tap(string path, float wait = 3)
		{
			var go = Program.Find(path);
			Assert.True(go != null, "missing " + path);
			go.SendMessage("OnClick");
			Program.Wait(wait);
		}

		static string[] Labels(string path, string name)
		{
			var go = Program.Find(path);
			Assert.True(go != null, "missing " + path);
			return go.GetComponentsInChildren<UILabel>().Where(l => l.name == name).Select(l => l.text).ToArray();
		}

		// From the my page to the multi settings popup of the first difficulty of 竜の巣穴, the stage select's switch on multi.
		static void OpenSettings()
		{
			Ui.Run("send Title/Game OnMultiTap", "wait 3");
			Tap(Top + "Scroll View/grid/QuestListItem(Clone)/Quest");
			Tap("Title/L2/StageSelect/StageListAnchor/Tween/Scroll View/grid/QuestListItem(Clone)/Quest");
			Tap("Title/L2/StageSelect[1]/AreaInformationAnchor/soloMultiSwitch/SwitchButton", 1);
			Tap("Title/L2/StageSelect[1]/DifficultyAnchor/Tween/Scroll View/grid/QuestListItem(Clone)/Quest");
		}

		// The guest client, named as a seed player, joins the room and offers its units.
		void Join(string roomName, string userId, params string[] unitIds)
		{
			Join(guest, roomName, userId, unitIds);
		}

		static void Join(PhotonClient client, string roomName, string userId, params string[] unitIds)
		{
			using (client.Use()) {
				PhotonNetwork.player.name = userId;
				PhotonNetwork.ConnectUsingSettings("1.0");
				Assert.True(PhotonNetwork.JoinRoom(roomName));
				PhotonNetwork.player.SetCustomProperties(new Hashtable { { "SelectedUnitIds", unitIds }, { "IsReady", false } });
			}
			Program.Wait(3);
		}

		[Fact]
		public void TheHostsSettingsMakeARoomThatAnotherClientFindsWithItsProperties()
		{
			OpenSettings();
			Tap("Title/L5/MultiSettingPopup/settingButton");
			const string Setting = "Title/L5/MultiHostSettingPopUp/";
			Ui.Run("send " + Setting + "playStylePopupList set_value 初心者OK", "send " + Setting + "playerCountPopupList set_value 3人");
			Tap(Setting + "privateSwitchButton", 1);
			Program.Find(Setting + "passwordLabel").GetComponent<UILabel>().text = "1234";
			Tap(Setting + "okButton");

			var room = game.Server.State.MultiRooms.Single(r => r.HostId == UserService.Instance.Player.Id);
			Assert.Equal(new object[] { 501111, 3, 1, true, "1234" }, new object[] { room.QuestId, room.MaxPlayerCount, room.PlayStyle, room.IsPrivate, room.Password });
			Assert.Equal(new[] { "あなた", "あなた", "2P", "2P", "3P", "3P" }, Labels(Lobby + "Party", "LabelNumber"));
			using (guest.Use()) {
				PhotonNetwork.ConnectUsingSettings("1.0");
				var listed = PhotonNetwork.GetRoomList().Single(r => r.name == room.Id);
				Assert.Equal(new[] { 3, 1 }, new[] { listed.maxPlayers, listed.playerCount });
				Assert.True(PhotonNetwork.JoinRoom(room.Id));
				Assert.Equal(new object[] { 501111, 3, 1, true, "1234" }, new[] { "QuestId", "PlayerCount", "PlayStyle", "IsPrivate", "Password" }
					.Select(key => PhotonNetwork.room.customProperties[key]));
			}
		}

		// The room list's hosts, top to bottom.
		static string[] Hosts()
		{
			return Labels(Rooms + "List/Scroll View/Grid", "Name");
		}

		[Fact]
		public void TheRoomListFollowsTheSearchConditionsAndThePassword()
		{
			game.Server.State.MultiRooms.RemoveAll(r => !r.Id.StartsWith("seedroom"));
			Ui.Run("send Title/Game OnMultiTap", "wait 3");
			Tap(Top + "RoomSearchButton");
			Assert.Equal(new[] { "ケン", "ボブ" }, Hosts());
			Assert.Equal(new[] { "1/3", "1/2" }, Labels(Rooms + "List/Scroll View/Grid", "Number"));

			Tap(Rooms + "ConfigButton", 1);
			Ui.Run("send Title/L5/MultiRoomSearchPanel/battleSpeedPopupList set_value 倍速");
			Tap("Title/L5/MultiRoomSearchPanel/okButton");
			Assert.Equal(new[] { "ボブ" }, Hosts());

			Tap(Rooms + "PassButton", 1);
			Ui.Run("send Title/L5/PasswordPopup/passwordInput set_value 2580");
			Tap("Title/L5/PasswordPopup/okButton");
			Assert.Equal(new[] { "アリス" }, Hosts());

			// The seed's rooms have no Photon room: joining one is refused.
			Tap(Rooms + "List/Scroll View/Grid/MultiRoomListItem(Clone)");
			Assert.StartsWith("ルームが見つかりませんでした。", Ui.Label("Popup/Window/Message"));
			Assert.False(Ui.Active(Lobby));
		}

		// The host's room for two (or three), made from the settings popup; its id.
		string HostRoom(string button = "playWith2PButton")
		{
			OpenSettings();
			Tap("Title/L5/MultiSettingPopup/" + button);
			return game.Server.State.MultiRooms.Single(r => r.HostId == UserService.Instance.Player.Id).Id;
		}

		[Fact]
		public void BothMembersSeeTheLobbyWithTheirUnitsAndTheGuestsReadiness()
		{
			Join(HostRoom(), "seedfriend0002", "f2");
			var host = UserService.Instance.Player.Id;
			var hostUnits = UserService.Instance.PartyMap[UserService.Instance.Player.PartyId].AssignedUnits.Select(u => u.Id);
			Assert.Equal(new[] { "1", "1", "1", "35", "-", "-" }, Labels(Lobby + "Party/Unit", "Lv"));
			Program.Wait(1);
			using (guest.Use()) {
				Assert.Equal(new[] { host, "seedfriend0002" }, (string[])PhotonNetwork.room.customProperties["PlayerIds"]);
				Assert.Equal(hostUnits.Concat(new[] { "f2", "", "" }), (string[])PhotonNetwork.room.customProperties["SelectedUnitIds"]);
				Assert.True(PhotonNetwork.masterClient.name == host && !PhotonNetwork.isMasterClient);
			}

			Tap(Lobby + "StartButton", 1);
			Assert.Equal("準備ができていない参加者がいます。", Ui.Label("Popup/Window/Message"));
			Ui.Run("tap Popup/Window/OKButton");
			using (guest.Use()) {
				PhotonNetwork.player.SetCustomProperties(new Hashtable { { "IsReady", true } });
			}
			Program.Wait(1);
			Assert.True(Program.Find(Lobby).GetComponent<RoomDetailPage>().RoomModel.AllGuestReady);
		}

		[Fact]
		public void TheHostStartsTheQuestForTheRoomAndTheBattleBegins()
		{
			var roomId = HostRoom();
			Join(roomId, "seedfriend0002", "f2");
			StartQuest(guest);
			Assert.Equal("BattleController", GameKit.LocateService.Instance.CurrentControllerName);
			var room = game.Server.State.MultiRooms.Single(r => r.Id == roomId);
			Assert.True(room.Started);
			Assert.Equal(10, UserService.Instance.Player.CurrentStamina);
			using (guest.Use()) {
				Assert.Equal((int)RoomState.Playing, PhotonNetwork.room.customProperties["RoomState"]);
			}
			// The host's quest is kept for a resume, with both members and the units each brings.
			var saved = (MultiQuestProgressData)QuestProgressData.CreateFromPrefs();
			Assert.Equal(game.Server.State.FindPlayer(UserService.Instance.Player.Id).QuestSessions.Single().Id, saved.QuestSessionId);
			Assert.Equal(roomId, saved.RoomParameter.RoomId);
			Assert.Equal(new[] { 3, 1 }, saved.Response.MultiUsers.Select(u => u.Units.Count));
		}

		// The host and the guest (its client kept in step as the guest's game would) play the quest through HeadQuarter's RPCs: both
		// reach the battle's Ready phase, the guest's unit attacks on its turns, and the host's turns and waves reach the guest.
		[Fact]
		public void TheHostAndTheGuestPlayTheQuestInStepToItsResult()
		{
			Join(HostRoom(), "seedfriend0002", "f2");
			StartQuest(guest);
			Assert.True(UnityEngine.Host.RunUntil(() => { InStep(); return Program.Find("Battle/L4/questClear(Clone)") != null; }, 300));
			var guestUnit = Battle.Instance.HeroParty.AssignedUnits.Single(u => !u.OwnerPlayer.isMe).UniqueId;
			var received = guest.Received.Select(r => r.Key).ToList();
			Assert.Contains(guest.Received, r => r.Key == "ExecuteAttackRPC" && ((AttackActionCommand)((object[])r.Value)[0]).SourceUnitId == guestUnit);
			Assert.Equal(1, received.Count(k => k == "MoveNextWaveRPC"));
			Assert.Contains("OnDamageRPC", received);

			Ui.Run("wait 3", "tap Battle/L4/questClear(Clone)");
			UnityEngine.Host.RunUntil(() => { InStep(); return false; }, 10);
			Assert.Equal("MyPageController", GameKit.LocateService.Instance.CurrentControllerName);
			Assert.Equal("竜の巣穴", Ui.Label("Title/L2/NewQuestResultPanel/QuestResult/Result/QuestTitle"));
			Assert.Null(QuestProgressData.CreateFromPrefs());
		}

		// The host's battle progress is saved turn by turn; after a restart the title offers to resume it, and the battle comes back
		// at its wave with its monsters' HP (without the room, the host plays it on) to its result.
		[Fact]
		public void AfterARestartTheHostsMultiBattleComesBackAsSavedAndGoesOnToItsResult()
		{
			const string Monster = "Title/UnitManager/Monster/1/unitNav/hpGauge/label";
			Join(HostRoom(), "seedfriend0002", "f2");
			StartQuest(guest);
			Assert.True(UnityEngine.Host.RunUntil(() => { InStep(); return Ui.Label("Battle/BattleManager/uiLayer/header/waveNumberLabel") == "2/2"; }, 200));
			var hp = Ui.Label(Monster);

			game.Relaunch(true);
			Ui.Run("wait 5", "send Title/UI/TitleManager OnStartTap", "wait 5");
			Assert.Equal("中断したクエストがあります。再開しますか？", Ui.Label("Popup/Window/Message"));
			Tap("Popup/Window/OKButton", 0);
			Assert.True(UnityEngine.Host.RunUntil(() => Program.Find("Battle") != null, 8));
			FooterOfTheScene();
			Program.Wait(3);
			Assert.Equal(Battle.GameType.Multi, Battle.Instance.Type);
			Assert.Equal("2/2", Ui.Label("Battle/BattleManager/uiLayer/header/waveNumberLabel"));
			Assert.Equal(hp, Ui.Label(Monster));

			Assert.True(UnityEngine.Host.RunUntil(() => Program.Find("Battle/L4/questClear(Clone)") != null, 200));
			Ui.Run("wait 3", "tap Battle/L4/questClear(Clone)", "wait 10");
			Assert.Equal("竜の巣穴", Ui.Label("Title/L2/NewQuestResultPanel/QuestResult/Result/QuestTitle"));
		}

		// A guest who leaves mid-battle hands its unit to the host, who plays on alone to the result.
		[Fact]
		public void WhenTheGuestLeavesTheHostTakesOverItsUnitAndPlaysOn()
		{
			Join(HostRoom(), "seedfriend0002", "f2");
			StartQuest(guest);
			Assert.True(UnityEngine.Host.RunUntil(() => { InStep(); return guest.Received.Any(r => r.Key == "ExecuteAttackRPC"); }, 100));
			using (guest.Use()) {
				PhotonNetwork.Disconnect();
			}
			Program.Wait(1);
			Assert.True(Battle.Instance.HeroParty.AssignedUnits.All(u => u.OwnerPlayer.isMe));
			Assert.True(UnityEngine.Host.RunUntil(() => Program.Find("Battle/L4/questClear(Clone)") != null, 300));
		}

		// As the battle scene holds it: the multi footer's number labels, time limits and balloon anchors, one a player.
		static void FooterOfTheScene()
		{
			var footer = UnityEngine.GameObject.Find("Battle/BattleManager").GetComponent<BattleManager>().UILayer.Footer.MultiFooter;
			var players = Enumerable.Range(0, 3);
			footer.playerNumberLabels = players.Select(i => footer.transform.Find("playerNumberLabel" + i).GetComponent<UILabel>()).ToArray();
			footer.timeLimitLabels = players.Select(i => footer.transform.Find("timeLimitLabel" + i).GetComponent<UILabel>()).ToArray();
			footer.balloonAnchors = players.Select(i => footer.transform.Find("balloonAnchor" + i)).ToArray();
		}

		// The guest's game keeps in step with the host: what the host's client sets for the members to sync, the guest sets too
		// (the secret code its own).
		void InStep()
		{
			using (guest.Use()) {
				var host = PhotonNetwork.masterClient.customProperties;
				var changes = new Hashtable();
				foreach (var key in new[] { "battle.ready", "wavePhase", "waveIndex", "turnSyncCount" }) {
					if (host.ContainsKey(key) && !Equals(host[key], PhotonNetwork.player.customProperties[key])) {
						changes[key] = host[key];
					}
				}
				if (host.ContainsKey("secretCode") && !PhotonNetwork.player.customProperties.ContainsKey("secretCode")) {
					changes["secretCode"] = 4321;
				}
				if (changes.Count > 0) {
					PhotonNetwork.player.SetCustomProperties(changes);
				}
				// On its unit's turn the guest attacks the first monster standing; a chain that its unit could follow, it lets go.
				for (; guestRead < guest.Received.Count; guestRead++) {
					var received = guest.Received[guestRead];
					var next = received.Key == "OnStartNextTurnRPC" ? (HeadQuarter.NextTurn)((object[])received.Value)[0] : null;
					var command = received.Key.StartsWith("Execute") ? ((object[])received.Value)[0] as TurnActionCommand : null;
					if (next == null && command == null) {
						continue;
					}
					var view = HeadQuarter.Instance.photonView;
					if (command is EnemyActionCommand) {
						int index = Battle.Instance.PlayerList.Single(p => !p.isMe).playerIndex;
						foreach (var frame in command.ActionList.SelectMany(a => a.DamageFrameList)) {
							view.RPC("DamageRPC", PhotonNetwork.masterClient, new GuardResultInfo(index, GuardResult.Untouched, frame));
						}
					}
					var turn = TurnManager.Instance.FindTurn(next != null ? next.NextTurnId : command.NextTurnId);
					var unit = turn != null ? Battle.Instance.UnitStore.FindUnit(turn.SourceUnitId) : null;
					if (unit == null || !unit.IsPlayerSide || unit.OwnerPlayer.isMe) {
						continue;
					}
					if (next != null) {
						view.RPC("PrepareAttackRPC", PhotonNetwork.masterClient, turn, Battle.Instance.MonsterParty.LiveUnits.First().UniqueId, false);
					} else {
						view.RPC("StopChainRPC", PhotonTargets.Others, command.TurnId);
					}
				}
			}
		}

		int guestRead;

		// The guests get ready, the host starts the quest and the battle scene loads.
		static void StartQuest(params PhotonClient[] guests)
		{
			foreach (var client in guests) {
				using (client.Use()) {
					PhotonNetwork.player.SetCustomProperties(new Hashtable { { "IsReady", true } });
				}
			}
			Program.Wait(1);
			Tap(Lobby + "StartButton", 0);
			Assert.True(UnityEngine.Host.RunUntil(() => Program.Find("Battle") != null, 8));
			FooterOfTheScene();
			Program.Wait(1);
		}

		// After a cleared multi quest (its result sent and the result page opened as BattleManager does), the friend popup lists the
		// members, a friend request goes to the one who is no friend yet, and both first meetings give their bonus.
		[Fact]
		public void AfterTheMultiQuestTheMembersCanBeAskedAsFriendsAndTheFirstMeetingsGiveABonus()
		{
			var roomId = HostRoom("playWith3PButton");
			Join(roomId, "seedfriend0002", "f2");
			Join(third, roomId, "seedplayer0002", "b1");
			StartQuest(guest, third);
			var saved = (MultiQuestProgressData)QuestProgressData.CreateFromPrefs();
			var request = new API.QuestResultRequest { GameType = (int)Battle.GameType.Multi, QuestId = 501111, QuestSessionId = saved.QuestSessionId, Cleared = true };
			API.QuestResultResponse response = null;
			GameFixture.Wait(API.Requester.StartWith(request).Done(r => response = (API.QuestResultResponse)r));
			AppController.SwitchController("MyPageController", new Dictionary<string, object> {
				{ "paramType", MyPageController.ParamType.BattleResult }, { "questId", 501111 }, { "response", response }, { "companion", null },
				{ "gameType", Battle.GameType.Multi }, { "isMasterClient", true }, { "isFirstClear", true }, { "isClear", true } }, null);
			Ui.Run("wait 8", "send Title/L2/NewQuestResultPanel OnPress true", "wait 3", "send Title/L2/NewQuestResultPanel OnPress true", "wait 3");
			const string Popup = "Title/L5/MultiFriendPopup/grid/";
			Assert.Equal(new[] { "ケン", "ボブ" }, Labels(Popup, "userNameLabel"));
			Assert.False(Program.Find(Popup + "friendItemPrefab(Clone)/applicationButton").activeInHierarchy);
			Assert.Equal("初めて出会ったプレイヤーが2人いたので、\nルナストーンを20個プレゼント！", Ui.Label(Popup + "bonusItemPrefab(Clone)/messageLabel"));

			Tap(Popup + "friendItemPrefab(Clone)[1]/applicationButton");
			Assert.Equal("ボブにフレンド申請を行いました", Ui.Label("Popup/Window/Message"));
			Assert.Contains(game.Server.State.FindPlayer("seedplayer0002").FriendApplications, a => a.PlayerId == UserService.Instance.Player.Id);
		}
	}
}
