using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;
using Program = Player.Program;

namespace Game.Tests
{
	/// <summary>Multi rooms from the my page: the host's settings and room, the room list and its search, the lobby as both members
	/// see it and the quest they play; the host is the game of this process, the guest the game on a second device.</summary>
	[Collection("Game")]
	public class MultiTests : IDisposable
	{
		const string Top = "Title/L2/MultiTopPanel/AreaAnchor/Tween/";
		const string Rooms = "Title/L2/MultiRoomListPanel/MultiRoomList/";
		const string Grid = Rooms + "List/Scroll View/Grid";
		const string Lobby = "Title/L2/NewMultiLobbyPanel/";
		const string Clear = "Battle/L4/questClear(Clone)";

		readonly GameFixture game;
		Device guest;

		public MultiTests(GameFixture game)
		{
			this.game = game;
			QuestTests.StartNewPlayer(game);
		}

		public void Dispose()
		{
			if (guest != null) {
				guest.Dispose();
			}
			PhotonNetwork.Disconnect();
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

		// A new player on the second device, at its my page, and its multi menu's room search.
		void SearchOnTheGuestsDevice()
		{
			guest = new Device(game);
			guest.Run("tap Popup/Window/CancelButton", "wait 5", "send Title/UI/TitleManager OnStartTap", "wait 5",
				"send Title/Game OnMultiTap", "wait 3", "tap " + Top + "RoomSearchButton", "wait 3");
		}

		// The same command lines on the host's device, then on the guest's.
		void OnBoth(params string[] lines)
		{
			Ui.Run(lines);
			guest.Run(lines);
		}

		// The host's game and the guest's run by turns, a fifth of a second each, until the condition holds on the host's.
		bool Together(Func<bool> until, float seconds)
		{
			int frames = 0;
			return Host.RunUntil(() => {
				if (++frames % 6 == 0) {
					guest.Run("wait 0.2");
				}
				return until();
			}, seconds);
		}

		[Fact]
		public void TheHostsSettingsMakeARoomThatTheGuestFindsByItsPasswordAndJoins()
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

			// The guest's search finds the room by its password only.
			SearchOnTheGuestsDevice();
			foreach (var password in new[] { "9999", "1234" }) {
				guest.Run("tap " + Rooms + "PassButton", "wait 1", "send Title/L5/PasswordPopup/passwordInput set_value " + password,
					"tap Title/L5/PasswordPopup/okButton", "wait 3");
				Assert.Equal(password == "1234" ? new[] { "1/3" } : new string[0], guest.Labels(Grid, "Number"));
			}
			guest.Run("tap " + Grid + "/MultiRoomListItem(Clone)", "wait 3");
			Together(() => false, 2);

			// Both lobbies show both players with the units each brings; the host cannot start before the room is full.
			Assert.Equal(new[] { "1", "1", "1", "1", "-", "-" }, Labels(Lobby + "Party/Unit", "Lv"));
			Assert.Equal(new[] { "1P", "1P", "あなた", "あなた", "3P", "3P" }, guest.Labels(Lobby + "Party", "LabelNumber"));
			Assert.Equal(new[] { "1", "1", "1", "1", "-", "-" }, guest.Labels(Lobby + "Party/Unit", "Lv"));
			Tap(Lobby + "StartButton", 1);
			Assert.Equal("参加者がそろっていません。", Ui.Label("Popup/Window/Message"));
		}

		// The room list's hosts, top to bottom.
		static string[] Hosts()
		{
			return Labels(Grid, "Name");
		}

		[Fact]
		public void TheRoomListFollowsTheSearchConditionsAndThePassword()
		{
			game.Server.State.MultiRooms.RemoveAll(r => !r.Id.StartsWith("seedroom"));
			Ui.Run("send Title/Game OnMultiTap", "wait 3");
			Tap(Top + "RoomSearchButton");
			Assert.Equal(new[] { "ケン", "ボブ" }, Hosts());
			Assert.Equal(new[] { "1/3", "1/2" }, Labels(Grid, "Number"));

			Tap(Rooms + "ConfigButton", 1);
			Ui.Run("send Title/L5/MultiRoomSearchPanel/battleSpeedPopupList set_value 倍速");
			Tap("Title/L5/MultiRoomSearchPanel/okButton");
			Assert.Equal(new[] { "ボブ" }, Hosts());

			Tap(Rooms + "PassButton", 1);
			Ui.Run("send Title/L5/PasswordPopup/passwordInput set_value 2580");
			Tap("Title/L5/PasswordPopup/okButton");
			Assert.Equal(new[] { "アリス" }, Hosts());

			// The seed's rooms have no Photon room: joining one is refused.
			Tap(Grid + "/MultiRoomListItem(Clone)");
			Assert.StartsWith("ルームが見つかりませんでした。", Ui.Label("Popup/Window/Message"));
			Assert.False(Ui.Active(Lobby));
		}

		// A seed player, taken over (アリス, who hosts a seed room), has the multi areas and finds the other seed players' rooms.
		[Fact]
		public void ASeedPlayerHasTheMultiAreasAndFindsTheSeedRooms()
		{
			game.Server.State.MultiRooms.RemoveAll(r => !r.Id.StartsWith("seedroom"));
			game.Relaunch(false);
			Ui.Run("tap Popup/Window/CancelButton", "wait 5");
			Ui.TakeOver("AB12CD34EF", "kishi1234");
			Ui.Run("tap Popup/Window/OKButton", "wait 5", "send Title/UI/TitleManager OnStartTap", "wait 5", "touch", "wait 1",
				"send Title/Game OnMultiTap", "wait 3");
			Assert.Equal(new[] { "竜の巣", "氷の洞窟" }, Labels(Top + "Scroll View/grid", "TitleLabel"));
			Tap(Top + "RoomSearchButton");
			Assert.Equal(new[] { "ケン", "ボブ" }, Hosts());
			Assert.Equal(new[] { "竜の巣穴", "氷の回廊" }, Labels(Grid, "QuestName"));

			// A room of a quest in none of this player's maps is listed too, with no quest name.
			var unknown = new GameServer.MultiRoom { Id = "unknownroom", HostId = "seedfriend0003", QuestId = 999999, MaxPlayerCount = 2, PlayStyle = 1,
				PartyRecruit = 1, BattleSpeed = 1, Password = "", Version = "1.0" };
			game.Server.State.MultiRooms.Add(unknown);
			try {
				Tap("Title/L3/SubHeaderPanel/SubHeader/UpdateButton");
			} finally {
				game.Server.State.MultiRooms.Remove(unknown);
			}
			Assert.Equal(new[] { "ケン", "ボブ", "キャロル" }, Hosts());
			Assert.Equal(new[] { "竜の巣穴", "氷の回廊", "" }, Labels(Grid, "QuestName"));
		}

		// The host's room for two, made from the settings popup, which the guest finds in its room search and joins; the room's id.
		string HostAndJoin()
		{
			OpenSettings();
			Tap("Title/L5/MultiSettingPopup/playWith2PButton");
			SearchOnTheGuestsDevice();
			int index = Array.IndexOf(guest.Labels(Grid, "Name"), UserService.Instance.Player.Name);
			guest.Run("tap " + Grid + "/MultiRoomListItem(Clone)[" + index + "]", "wait 3");
			Together(() => false, 2);
			return game.Server.State.MultiRooms.Single(r => r.HostId == UserService.Instance.Player.Id).Id;
		}

		// The guest gets ready, the host starts the quest and both battle scenes load; what is done after the host's start, before the guest's.
		void StartQuest(Action beforeTheGuestsStart = null)
		{
			guest.Run("tap " + Lobby + "ReadyButton", "wait 1");
			Program.Wait(1);
			Tap(Lobby + "StartButton", 0);
			FooterOfTheScene();
			if (beforeTheGuestsStart != null) {
				beforeTheGuestsStart();
			}
			guest.Run("footer");
			Together(() => false, 1);
		}

		// Both play the quest, each on its own device, in step through HeadQuarter's RPCs: the room turns Playing and the guest's
		// game starts the same battle, with the host's fever; the host's turns and waves reach the guest, whose unit acts on its turns,
		// and both reach their results, where each is offered the other as a friend and the first meeting's bonus, and end at the multi top.
		[Fact]
		public void TheHostAndTheGuestPlayTheQuestInStepToTheirResults()
		{
			// The guest is set to auto battle, which a multi battle leaves to the turns' time limit.
			game.Server.State.Seed.NewPlayer.Configuration.AutoBattle = true;
			string roomId;
			try {
				roomId = HostAndJoin();
			} finally {
				game.Server.State.Seed.NewPlayer.Configuration.AutoBattle = false;
			}
			Tap(Lobby + "StartButton", 1);
			Assert.Equal("準備ができていない参加者がいます。", Ui.Label("Popup/Window/Message"));
			Ui.Run("tap Popup/Window/OKButton");
			var battle = game.Server.State.Seed.QuestBattles.Single(b => b.QuestId == 501111);
			battle.FeverRate = 1;
			try {
				StartQuest(() => battle.FeverRate = 0);
			} finally {
				battle.FeverRate = 0;
			}
			Assert.Equal("BattleController", GameKit.LocateService.Instance.CurrentControllerName);
			Assert.True(game.Server.State.MultiRooms.Single(r => r.Id == roomId).Started);
			Assert.Equal(10, UserService.Instance.Player.CurrentStamina);
			// The host's quest is kept for a resume, with both members and the units each brings; the guest's has the host's enemies.
			var saved = (MultiQuestProgressData)QuestProgressData.CreateFromPrefs();
			Assert.Equal(game.Server.State.FindPlayer(UserService.Instance.Player.Id).QuestSessions.Single().Id, saved.QuestSessionId);
			Assert.Equal(roomId, saved.RoomParameter.RoomId);
			Assert.Equal(new[] { 3, 3 }, saved.Response.MultiUsers.Select(u => u.Units.Count));
			var guestId = saved.Response.MultiUsers[1].UserId;
			var guestSession = game.Server.State.FindPlayer(guestId).QuestSessions.Single();
			Assert.Equal(new object[] { 501111, UserService.Instance.Player.Id, 1 }, new object[] { guestSession.QuestId, guestSession.MemberIds.Single(), guestSession.Fever });

			Assert.True(Together(() => Program.Find(Clear) != null, 300));
			Assert.True(Together(() => guest.Shows(Clear), 30));
			var guestUnit = Battle.Instance.HeroParty.AssignedUnits.First(u => !u.OwnerPlayer.isMe);
			Assert.True(Battle.Instance.MeasurementStore.GetPlayerScore(guestUnit.OwnerPlayerIndex).damageTotal > 0);

			OnBoth("wait 3", "tap " + Clear, "wait 10", "send Title/L2/NewQuestResultPanel OnPress true", "wait 3",
				"send Title/L2/NewQuestResultPanel OnPress true", "wait 3");
			const string Popup = "Title/L5/MultiFriendPopup/grid/";
			const string Bonus = "初めて出会ったプレイヤーが1人いたので、\nルナストーンを10個プレゼント！";
			Assert.Equal("竜の巣穴", Ui.Label("Title/L2/NewQuestResultPanel/QuestResult/Result/QuestTitle"));
			Assert.Equal("竜の巣穴", guest.Label("Title/L2/NewQuestResultPanel/QuestResult/Result/QuestTitle"));
			Assert.Equal(Bonus, Ui.Label(Popup + "bonusItemPrefab(Clone)/messageLabel"));
			Assert.Equal(Bonus, guest.Label(Popup + "bonusItemPrefab(Clone)/messageLabel"));
			Assert.Null(QuestProgressData.CreateFromPrefs());

			Tap(Popup + "friendItemPrefab(Clone)/applicationButton");
			Assert.Equal("ゲストにフレンド申請を行いました", Ui.Label("Popup/Window/Message"));
			Assert.Contains(game.Server.State.FindPlayer(guestId).FriendApplications, a => a.PlayerId == UserService.Instance.Player.Id);

			// Each side's end button leads to the multi top; the guest's rewards reached the server, and its header shows them.
			Ui.Run("tap Popup/Window/OKButton");
			OnBoth("tap Title/L5/MultiFriendPopup/okButton", "wait 3", "tap Title/L5/CaravanEventQuestResultPopup/okButton", "wait 3",
				"tap Title/L2/NewQuestResultPanel/QuestResult/Button/EndButton", "wait 5");
			Assert.True(Ui.Active("Title/L2/MultiTopPanel"));
			Assert.True(guest.Shows("Title/L2/MultiTopPanel"));
			var server = game.Server.State.FindPlayer(guestId);
			Assert.Equal(new object[] { 2, true, 60 }, new object[] { server.Rank, server.Coin > 1000, server.FreeStone + server.PayStone });
			Assert.Equal(new[] { server.Rank.ToString(), server.Coin.ToString("N0"), (server.FreeStone + server.PayStone).ToString() },
				new[] { "Title/Game/headerObject/Rank/Number", "Title/Game/headerObject/RightBG/Mira", "Title/Game/headerObject/RightBG/LunaStone" }.Select(guest.Label));
		}

		// The host's battle progress is saved turn by turn; after a restart the title offers to resume it, and the battle comes back
		// at its wave with its monsters' HP (without the room, the host plays it on) to its result.
		[Fact]
		public void AfterARestartTheHostsMultiBattleComesBackAsSavedAndGoesOnToItsResult()
		{
			const string Monster = "Title/UnitManager/Monster/1/unitNav/hpGauge/label";
			HostAndJoin();
			StartQuest();
			Assert.True(Together(() => Ui.Label("Battle/BattleManager/uiLayer/header/waveNumberLabel") == "2/2", 200));
			var hp = Ui.Label(Monster);

			game.Relaunch(true);
			Ui.Run("wait 5", "send Title/UI/TitleManager OnStartTap", "wait 5");
			Assert.Equal("中断したクエストがあります。再開しますか？", Ui.Label("Popup/Window/Message"));
			Tap("Popup/Window/OKButton", 0);
			FooterOfTheScene();
			Program.Wait(3);
			Assert.Equal(Battle.GameType.Multi, Battle.Instance.Type);
			Assert.Equal("2/2", Ui.Label("Battle/BattleManager/uiLayer/header/waveNumberLabel"));
			Assert.Equal(hp, Ui.Label(Monster));

			Assert.True(Host.RunUntil(() => Program.Find(Clear) != null, 200));
			Ui.Run("wait 3", "tap " + Clear, "wait 10");
			Assert.Equal("竜の巣穴", Ui.Label("Title/L2/NewQuestResultPanel/QuestResult/Result/QuestTitle"));
		}

		// A guest who leaves mid-battle (its game ends) hands its unit to the host, who plays on alone to the result.
		[Fact]
		public void WhenTheGuestLeavesTheHostTakesOverItsUnitAndPlaysOn()
		{
			HostAndJoin();
			StartQuest();
			Assert.True(Together(() => Battle.Instance.IsBattleRunning, 100));
			Together(() => false, 5);
			Assert.Contains(Battle.Instance.HeroParty.AssignedUnits, u => !u.OwnerPlayer.isMe);
			guest.Quit();
			Program.Wait(1);
			Assert.True(Battle.Instance.HeroParty.AssignedUnits.All(u => u.OwnerPlayer.isMe));
			Assert.True(Host.RunUntil(() => Program.Find(Clear) != null, 300));
		}

		// The battle scene comes; as it holds them, the multi footer's number labels, time limits and balloon anchors, one a player.
		static bool FooterOfTheScene()
		{
			Assert.True(Host.RunUntil(() => Program.Find("Battle") != null, 10));
			var footer = GameObject.Find("Battle/BattleManager").GetComponent<BattleManager>().UILayer.Footer.MultiFooter;
			var players = Enumerable.Range(0, 3);
			footer.playerNumberLabels = players.Select(i => footer.transform.Find("playerNumberLabel" + i).GetComponent<UILabel>()).ToArray();
			footer.timeLimitLabels = players.Select(i => footer.transform.Find("timeLimitLabel" + i).GetComponent<UILabel>()).ToArray();
			footer.balloonAnchors = players.Select(i => footer.transform.Find("balloonAnchor" + i)).ToArray();
			return true;
		}

		/// <summary>A second player's device: the game in a process of its own (this assembly's Main, as the Player does it) with its
		/// own data folder and the fixture's server, run by the Player's commands; its "footer" stands in for the battle scene's
		/// multi footer lists.</summary>
		sealed class Device : IDisposable
		{
			const string Done = "\u0004";

			readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-device-" + Guid.NewGuid().ToString("N"));
			readonly Process process;

			public Device(GameFixture game)
			{
				var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
				foreach (var arg in new[] { typeof(Device).Assembly.Location, dataPath, game.Server.Port.ToString() }) {
					start.ArgumentList.Add(arg);
				}
				process = Process.Start(start);
			}

			// Runs the command lines there; what they printed.
			public string Run(params string[] lines)
			{
				var output = new StringBuilder();
				foreach (var line in lines) {
					process.StandardInput.WriteLine(line);
					for (string read; (read = process.StandardOutput.ReadLine()) != Done;) {
						Assert.True(read != null, "the guest's device ended at " + line);
						output.AppendLine(read);
					}
				}
				return output.ToString();
			}

			// The object at path as `show` prints it there, from its own line (none when it is not there).
			string[] Shown(string path)
			{
				var lines = Run("show " + path).Split('\n').Select(l => l.TrimEnd('\r')).ToArray();
				var name = path.Split('/').Last();
				name = name.EndsWith("]") ? name.Substring(0, name.LastIndexOf('[')) : name;
				return lines[0] == name || lines[0].StartsWith(name + " ") ? lines : null;
			}

			public bool Shows(string path)
			{
				return Shown(path) != null;
			}

			public string Label(string path)
			{
				var lines = Shown(path);
				Assert.True(lines != null, "missing on the guest's device: " + path);
				return Text(lines[0]);
			}

			// The texts of the labels of that name under path, top to bottom.
			public string[] Labels(string path, string name)
			{
				var lines = Shown(path);
				Assert.True(lines != null, "missing on the guest's device: " + path);
				return lines.Select(l => l.Trim()).Where(l => l == name || l.StartsWith(name + " \"")).Select(Text).ToArray();
			}

			static string Text(string line)
			{
				int start = line.IndexOf('"');
				return start < 0 ? "" : line.Substring(start + 1, line.LastIndexOf('"') - start - 1).Replace("\\n", "\n");
			}

			// The guest's game ends, as when the device's owner closes it.
			public void Quit()
			{
				process.StandardInput.WriteLine("quit");
				Assert.True(process.WaitForExit(10000));
			}

			public void Dispose()
			{
				if (!process.HasExited) {
					process.StandardInput.Close();
					if (!process.WaitForExit(10000)) {
						process.Kill();
					}
				}
				Directory.Delete(dataPath, true);
			}

			static int Main(string[] args)
			{
				GameFixture.Reset(args[0], int.Parse(args[1]));
				Program.LoadTitle();
				for (string line; (line = Console.ReadLine()) != null && (line == "footer" ? FooterOfTheScene() : Program.Run(line));) {
					Console.WriteLine(Done);
				}
				Host.Reset();
				return 0;
			}
		}
	}
}
