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

		// The guests get ready and the host starts the quest.
		static void StartQuest(params PhotonClient[] guests)
		{
			foreach (var client in guests) {
				using (client.Use()) {
					PhotonNetwork.player.SetCustomProperties(new Hashtable { { "IsReady", true } });
				}
			}
			Program.Wait(1);
			Tap(Lobby + "StartButton", 5);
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
