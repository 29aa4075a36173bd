using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Program = Player.Program;
using static Game.Tests.Ui;

namespace Game.Tests
{
	/// <summary>The guild battle, reached from the guild's home, each test on a fresh server whose battle pits the master's guild against 紅蓮の牙.</summary>
	[Collection("Game")]
	public class GuildBattleTests : IDisposable
	{
		const string Menu = "Title/L2/GuildBattleMenuPanel";
		const string Button = "Title/L2/GuildCategoryPanel/GuildCategory/GuildBattle/Button";

		readonly GameFixture game;
		readonly GameServer.Server server = new GameServer.Server();

		public GuildBattleTests(GameFixture game)
		{
			this.game = game;
			server.Start();
		}

		public void Dispose()
		{
			server.Dispose();
		}

		GameServer.Seed Seed {
			get {
				var state = (GameServer.State)typeof(GameServer.Server).GetField("state", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(server);
				return state.Seed;
			}
		}

		// Moves the battle's clock so that it started (or will start) this many seconds from now.
		void BattleBeginsIn(int seconds)
		{
			var battle = Seed.GuildBattle;
			battle.BeginAt = GameServer.State.Now() + seconds - battle.WaitSeconds;
		}

		// Takes over a seed account of the guild 暁の騎士団 and opens the guild's home.
		void OpenGuild(string code = "GUILDMAST1")
		{
			game.Relaunch(false, server);
			GameFixture.SeeIndividualTutorials();
			Run("tap Popup/Window/CancelButton", "wait 5");
			TakeOver(code, "kishi1234");
			Run("tap Popup/Window/OKButton", "wait 5", "send Title/UI/TitleManager OnStartTap", "wait 5", "send Title/Game OnRealmTap", "wait 3");
		}

		void OpenMenu()
		{
			OpenGuild();
			Run("send Title/L2/GuildCategoryPanel OnGuildBattleTap", "wait 3");
		}

		[Fact]
		public void MenuListsAbilitiesHistoryAndRewardsAndEquipsAnAbility()
		{
			OpenMenu();
			Run("send " + Menu + " OnAbilityTap", "wait 3");
			const string grid = "Title/L2/GuildAbilitySettingPanel/GuildAbilitySetting/Scroll View/grid/";
			Assert.Equal("攻撃の号令 Lv.1", Label(grid + "1/Name"));
			Assert.Equal("効果時間 : 90秒", Label(grid + "2/Time"));
			Run("tap " + grid + "2/Button", "wait 1");
			Assert.Equal("守りの陣 Lv.1を装備しますか？", Label("Popup/Window/Message"));
			Run("tap Popup/Window/OKButton", "wait 2");
			Assert.Equal("守りの陣を装備しました。", Label("Popup/Window/Message"));
			Assert.True(Program.Find(grid + "2/Equipped").activeSelf);
			Assert.False(Program.Find(grid + "1/Equipped").activeSelf);
			Assert.Equal(2, Master.GuildBattleAbilityId);

			Run("tap Popup/Window/OKButton", "send Title/Game OnBackTap", "wait 2", "send " + Menu + " OnBattleHistoryTap", "wait 3");
			const string record = "Title/L2/GuildBattleHistoryPanel/GuildBattleHistory/List/1/Record/";
			Assert.Equal("4戦(現在2連勝中)", Label(record + "Sum/Label"));
			Assert.Equal("3 勝", Label(record + "Win/Label"));
			Assert.Equal("1 敗", Label(record + "Lose/Label"));

			Run("send Title/Game OnBackTap", "wait 2", "send " + Menu + " OnBonusListTap", "wait 3");
			var items = Program.Find("Title/L2/GuildBattleRewardListPanel/GuildRewardList/List/1/Scroll View/grid").transform;
			Assert.Equal(new[] { "ブロンズ", "シルバー" }, items.Cast<Transform>().Select(i => i.Find("Reward/Title").GetComponent<UILabel>().text).ToArray());
		}

		[Fact]
		public void BaseArtsShowTheGuildsUnitsAndAMasterSetsOne()
		{
			OpenMenu();
			Run("send " + Menu + " OnArtTap", "wait 3");
			const string arts = "Title/L2/GuildBattleArtEdit/ArtEditPanel/Scroll View/Content/ArtInfo/ArtList/";
			Assert.Equal("槍使いエド", Label(arts + "1/nameLabel"));
			Assert.Equal("ローラン", Label(arts + "1/ownerLabel"));
			Assert.Equal("未設定", Label(arts + "2/nameLabel"));

			Run("tap " + arts + "2", "wait 3");
			Assert.Equal("設定不可", Label("Title/L2/UnitList/grid/UnitListItem(Clone)/overlayObject/Label"));
			Program.Find("Title/L2/UnitList/grid").transform.GetChild(1).gameObject.SendMessage("OnClick");
			Run("wait 3");
			Assert.Equal("セレナ", Label(arts + "2/ownerLabel"));
			Assert.Equal("槍使いエド", Label(arts + "1/nameLabel"));
			Assert.Equal(2, Seed.GuildArts.Single(a => a.UserId == "guild0004").BaseId);

			// The shared arts list shows each art with its master's base effect.
			Run("send Title/L2/GuildBattleArtEdit OnSharedArtListTap", "wait 3");
			const string shared = "Title/L2/SharedArtListPanel/SharedArtList/Scroll View/grid";
			Assert.Equal(new[] { "槍使いエド", "弓使いミナ" }, QuestTests.Labels(shared, "CharacterName"));
			Assert.Equal(new[] { "拠点A", "拠点B" }, QuestTests.Labels(shared, "Label"));
		}

		[Fact]
		public void PartyEditAddsAUnitAndSavesThePartyOnLeaving()
		{
			OpenMenu();
			Run("send " + Menu + " OnUnitTap", "wait 3");
			const string party = "Title/L2/GuildBattlePartyEditPage/PartyPanel/Tween/EditPanel/Scroll View/Grid/1/";
			Assert.Equal("37", Label(party + "Unit/0/Status/Lv"));
			Assert.True(Program.Find(party + "Unit/1/Empty").activeSelf);
			Run("tap " + party + "Button", "wait 3");
			Program.Find("Title/L2/UnitList/grid").transform.GetChild(1).gameObject.SendMessage("OnClick");
			Run("wait 1");
			Assert.Equal("Lv30", Label("Title/L3/FunctionFooter/GuildBattlePartyEdit/2/label"));
			Run("tap Title/L3/FunctionFooter/GuildBattlePartyEdit/OK", "wait 2");
			Assert.Equal("30", Label(party + "Unit/1/Status/Lv"));
			Run("send Title/Game OnBackTap", "wait 3");
			Assert.Equal(new[] { "g2" }, Master.GuildBattleParties[0].MemberIds);

			// The unit list's remove icon takes the unit out of its slot again.
			Run("send " + Menu + " OnUnitTap", "wait 3", "tap " + party + "Unit/1", "wait 3", "tap Title/L2/UnitList/grid/UnitListRemoveIcon(Clone)", "wait 2",
				"send Title/Game OnBackTap", "wait 3");
			Assert.Empty(Master.GuildBattleParties[0].MemberIds);
		}

		[Fact]
		public void PartyEditPutsTheLeaderIntoAnotherSlotAndSavesTheNewLeader()
		{
			Master.GuildBattleParties.Add(new GameServer.Party { Id = 1, LeaderId = "g1", MemberIds = new System.Collections.Generic.List<string> { "g2" } });
			OpenMenu();
			const string party = "Title/L2/GuildBattlePartyEditPage/PartyPanel/Tween/EditPanel/Scroll View/Grid/1/";
			Run("send " + Menu + " OnUnitTap", "wait 3", "tap " + party + "Unit/1", "wait 3");
			Program.Find("Title/L2/UnitList/grid").GetComponentsInChildren<UnitListItem>().First(i => i.unit.Id == "g1").SendMessage("OnClick");
			Run("wait 2");
			Assert.Equal("30", Label(party + "Unit/0/Status/Lv"));
			Run("send Title/Game OnBackTap", "wait 3");
			Assert.Equal("g2", Master.GuildBattleParties[0].LeaderId);
			Assert.Equal(new[] { "g1" }, Master.GuildBattleParties[0].MemberIds);
		}

		[Fact]
		public void MasterSavesTheBattleSettings()
		{
			OpenMenu();
			Run("send " + Menu + " OnGuildBattleTap", "wait 3");
			const string setting = "Title/L2/GuildBattleSettingPage/SettingPanel/";
			Assert.Equal("フェーズ2 18:00〜18:30", Label(setting + "TimeSetting/Popup_1/Label"));
			Run("tap " + setting + "WeekDay/Sunday", "send " + setting + "TimeSetting/Popup_2 set_value フェーズ3 21:00〜21:30", "wait 1",
				"send Title/Game OnBackTap", "wait 3");
			var saved = Seed.GuildBattleSettingOf(1);
			Assert.Equal(new[] { 2, 3 }, saved.Phases);
			Assert.Equal(new[] { 0, 1, 3, 5 }, saved.WeekDays);
		}

		[Fact]
		public void OnlyTheMasterMaySaveSettingsAndThreePhasesAreTooMany()
		{
			OpenGuild();
			var request = new API.SaveGuildBattleSettingsRequest { Phases = new System.Collections.Generic.List<object> { 1, 2, 3 },
				WeekDays = Enumerable.Repeat<object>(true, 7).ToList() };
			API.Requester.StartWith(request);
			Run("wait 2");
			Assert.Equal("ギルドバトルの設定が正しくありません", Label("Popup/Window/Message"));

			OpenGuild("GUILDMEMB2");
			request.Phases = new System.Collections.Generic.List<object> { 1 };
			API.Requester.StartWith(request);
			Run("wait 2");
			Assert.Equal("この操作をする権限がありません", Label("Popup/Window/Message"));
			Assert.Equal(new[] { 2 }, Seed.GuildBattleSettingOf(1).Phases);
		}

		[Fact]
		public void TheGuildsButtonFollowsTheBattlesClock()
		{
			OpenGuild();
			Assert.StartsWith("開催まで\n00:0", Label(Button + "/Label"));
			Run("tap " + Button, "wait 2");
			const string popup = "Title/L5/EnemyGuildInfoPopUp/PopUp/";
			Assert.Equal("紅蓮の牙", Label(popup + "Name/Label"));
			Assert.Equal("ガロ", Label(popup + "Master/Value/Label"));
			Assert.Equal("5", Label(popup + "TotalGames/Value/Label"));
			Assert.Equal("4 (2連勝中)", Label(popup + "WinGames/Value/Label"));

			BattleBeginsIn(-60);
			OpenGuild();
			Assert.StartsWith("第1フェーズ\n開催中\n残り時間28:", Label(Button + "/Label"));

			BattleBeginsIn(-3000);
			OpenGuild();
			Assert.Equal("本日の開催は終了しました", Label(Button + "/Label"));
			Run("tap " + Button, "wait 1");
			Assert.Equal("本日のギルドバトルは終了しました。", Label("Popup/Window/Message"));
		}

		const string Layer = "GuildBattle/GuildBattleManager/uiLayer/";

		// Opens the battle's map a minute into the battle (the tap sent without the Player's wait, so that the scene is set up as it loads), the how-to-play popup closed.
		void OpenBattle()
		{
			BattleBeginsIn(-60);
			OpenGuild();
			Program.Find(Button).SendMessage("OnClick");
			BattleScene();
			Run("wait 8", "tap " + Layer + "l5Transform/EventHowToPlayPopup/okButton", "wait 1");
		}

		static readonly string[] Bases = { "A", "B", "C" };

		// Sets a serialized list of the owner to its children of those names (the components T on them).
		static void Serialize<T>(Component owner, string field, System.Collections.Generic.IEnumerable<object> names) where T : Component
		{
			owner.GetType().GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
				.SetValue(owner, names.Select(n => owner.transform.Find(n.ToString()).GetComponent<T>()).ToList());
		}

		/// <summary>Acts as the GuildBattle scene as it loads, before the map is prepared: the page's base items and the smoke and sword effects' bases A-C.</summary>
		static void BattleScene()
		{
			Assert.True(Host.RunUntil(() => Program.Find("GuildBattle") != null, 8));
			var manager = GameObject.Find("/GuildBattle/GuildBattleManager").GetComponent<GuildBattleManager>();
			Serialize<GuildBattlePageAreaItem>(manager.UILayer.Page, "areaItemList", Bases);
			var effects = manager.EffectManager.transform;
			Serialize<Transform>(effects.Find("smokeEffect").GetComponent<GuildBattleSmokeEffect>(), "smokeParentTransformList", Bases);
			Serialize<Transform>(effects.Find("swordEffect").GetComponent<GuildBattleSwordEffect>(), "swordParentTransformList", Bases);
		}

		/// <summary>Acts as the detail popup of the title scene: its base items A-C, party items 0-5 and ability items 0-4.</summary>
		static void DetailPopup()
		{
			var popup = GuildBattleDetailPopup.Instance;
			Serialize<GuildBattleAreaInfoItem>(popup.AreaInfo, "areaItems", Bases);
			Serialize<GuildBattlePartyInfoItem>(popup.PartyInfo, "unitInfos", Enumerable.Range(0, GuildBattle.PARTY_MAX).Cast<object>());
			Serialize<GuildBattleAbilityInfoItem>(popup.AbilityInfo, "abilityItems", Enumerable.Range(0, GuildBattle.ABILITY_MAX).Cast<object>());
		}

		GameServer.Player Master {
			get { return Seed.FindGuildPlayer("guild0001"); }
		}

		[Fact]
		public void TheMapShowsBothGuildsGpLogsBpAndFeverFromThePolling()
		{
			OpenBattle();
			Assert.Equal("GuildBattleController", GameKit.LocateService.Instance.CurrentControllerName);
			Assert.Equal("紅蓮の牙", Label(Layer + "header/enemyGuildNameLabel"));
			Assert.Equal("2000", Label(Layer + "header/allyGPLabel"));
			Assert.Equal("2400", Label(Layer + "header/enemyGPLabel"));
			Assert.Equal("5/5", Label(Layer + "footer/bpLabel"));
			Assert.Equal("1500", Label(Layer + "page/B/enemyGPLabel"));
			Assert.Equal("[FFFFFF]暁の騎士団が拠点Aで1200GPを獲得しました[-]", Label(Layer + "page/quickSystemLog/Scroll View/grid/0/Label"));

			Seed.GuildBattle.Gp[2] = 700;
			Run("wait 6");
			Assert.Equal("2700", Label(Layer + "header/allyGPLabel"));
			Assert.Equal("700", Label(Layer + "page/C/allyGPLabel"));

			const string background = Layer + "backgroundTransform/GuildBattleBackground/";
			Assert.True(Program.Find(background + "backgroundObjectsNormal/moonObject").activeSelf);
			Seed.GuildBattle.FeverAfterSeconds = GameServer.State.Now() - 1 - Seed.GuildBattle.BattleBeginAt;
			Run("wait 9");
			Assert.False(Program.Find(background + "backgroundObjectsNormal/moonObject").activeSelf);
			Assert.True(Program.Find(background + "backgroundObjectsFever/moonObject").activeSelf);
		}

		[Fact]
		public void TheDetailPopupShowsTheEnemyBasesThePartyAndTheAbilitiesInEffect()
		{
			Seed.GuildBattle.UsedAbilities.Add(new GameServer.GuildBattleUsedAbility { GuildId = 1, AbilityId = 1, Level = 2, UserId = "guild0004",
				BeginAt = GameServer.State.Now(), EndAt = GameServer.State.Now() + 45 });
			OpenBattle();
			DetailPopup();
			Run("tap " + Layer + "footer/detailButton", "wait 3");
			const string popup = "Title/L5/BattleDetailPopup/";
			Assert.Equal("弓使いミナ", Label(popup + "areaInfo/A/unitNameLabel"));
			Assert.Equal("GP 1500", Label(popup + "areaInfo/B/gpLabel"));
			Run("tap " + popup + "partyInfoTabButton", "wait 1");
			Assert.Equal("Lv37", Label(popup + "partyInfo/0/levelLabel"));
			Assert.Equal("聖女の祈り", Label(popup + "partyInfo/leaderSkillNameLabel"));
			Run("tap " + popup + "abilityInfoTabButton", "wait 1");
			Assert.Equal("攻撃の号令", Label(popup + "abilityInfo/0/abilityNameLabel"));
			Assert.Equal("セレナ", Label(popup + "abilityInfo/0/userNameLabel"));
			Assert.StartsWith("効果時間 0:4", Label(popup + "abilityInfo/0/abilityTimeLabel"));
		}

		[Fact]
		public void AFightAtABaseSpendsBpAndAWonResultAddsGp()
		{
			OpenBattle();
			Run("tap " + Layer + "footer/battleButton", "wait 1");
			Assert.Equal("拠点を選択してください", Label("Popup/Window/Message"));
			Run("tap Popup/Window/OKButton", "tap " + Layer + "page/A/button", "wait 1", "tap " + Layer + "footer/battleButton", "wait 1");
			Assert.Equal("拠点A(スタンダード)に出撃しますか\n（消費 1BP / 現在 5BP）", Label("Popup/Window/Message"));
			Run("tap Popup/Window/OKButton", "wait 5");
			Assert.Equal("BattleController", GameKit.LocateService.Instance.CurrentControllerName);
			Assert.Equal(4, Master.BattlePoint);
			// The enemy guild's 弓使いミナ (3000 HP) defends base A.
			Assert.Equal(3000, BattleManager.Instance.Battle.MonsterParty.Units[0].CurrentMaxHp);

			Run("tap Battle/BattleManager/uiLayer/header/autoButton/button", "wait 90", "tap Battle/L4/BattleClear(Clone)", "wait 10");
			const string page = "Title/L2/GuildBattleQuestResultPanel/";
			Assert.Equal("拠点A 弓使いミナ", Label(page + "titleLabel"));
			Assert.Equal("（防衛Lv.1／0覚醒／スタンダード）", Label(page + "baseInformationLabel"));
			Assert.Equal("100", Label(page + "guildPointTotalValueLabel"));
			Assert.Equal(1300, Seed.GuildBattle.Gp[0]);
			Assert.Equal("ローランが拠点Aで100GPを獲得しました", Seed.GuildBattle.Logs.Last().Message);
			Assert.Null(Master.GuildBattleSession);

			Program.Find("Title/L2/GuildBattleQuestResultPanel").SendMessage("OnPress", true);
			Run("wait 5");
			Assert.Equal("GuildBattleController", GameKit.LocateService.Instance.CurrentControllerName);
		}

		[Fact]
		public void BpIsCuredForStonesAndTooFewStonesOfferTheShop()
		{
			Master.BattlePoint = 0;
			Master.FreeStone = 3;
			OpenBattle();
			Run("tap " + Layer + "page/A/button", "wait 1", "tap " + Layer + "footer/battleButton", "wait 1");
			Assert.Equal("ルナストーンを5個使ってBPを全回復しますか？", Label("Popup/Window/Message"));
			Run("tap Popup/Window/OKButton", "wait 3");
			Assert.Equal("ルナストーンが不足しています\nショップへ行きますか?", Label("Popup/Window/Message"));

			Run("tap Popup/Window/CancelButton", "wait 1");
			Master.FreeStone = 30;
			Run("tap " + Layer + "footer/battleButton", "wait 1", "tap Popup/Window/OKButton", "wait 3");
			Assert.Equal("5/5", Label(Layer + "footer/bpLabel"));
			Assert.Equal(25, Master.FreeStone);
		}

		[Fact]
		public void AnAbilityNeedsToBeEquippedAndWorksForTheGuild()
		{
			OpenBattle();
			Run("tap " + Layer + "footer/abilityButton", "wait 1");
			Assert.Equal("現在ギルドアビリティを装着していません", Label("Popup/Window/Message"));

			Master.GuildBattleAbilityId = 3;
			Master.GuildBattleAbilityProgress = 100;
			OpenBattle();
			Run("tap " + Layer + "footer/abilityButton", "wait 1");
			Assert.Equal("疾風の行軍(Lv1)を発動しますか?", Label("Popup/Window/Message"));
			Run("tap Popup/Window/OKButton", "wait 3");
			Assert.Equal(20, Master.GuildBattleAbilityProgress);
			Assert.Equal(3, Seed.GuildBattle.UsedAbilities.Single().AbilityId);
			Assert.Equal(3, SingletonMonoBehaviour<GuildBattle>.Instance.Fetch.GuildAbilities[0].Id);
		}

		[Fact]
		public void ChatPostsToTheGuildsLogAndAnEmptyMessageIsRefused()
		{
			OpenBattle();
			Run("tap " + Layer + "footer/logButton", "wait 1", "tap " + Layer + "log/chatTabButton",
				"send " + Layer + "log/chatInput set_value 拠点Cを狙います", "tap " + Layer + "log/sendButton", "wait 2");
			const string grid = Layer + "log/chat/Scroll View/grid/";
			Assert.Equal("拠点Cを狙います", Label(grid + "0/Text"));
			Assert.Equal("ローラン", Label(grid + "0/Name"));
			Assert.Equal("了解です", Label(grid + "1/Text"));
			Assert.Equal("拠点Cを狙います", Seed.GuildBattle.Logs.Last().Message);

			Program.Find(Layer + "log/chat").GetComponent<GuildBattleChat>().PostTextMessage(" ");
			Run("wait 2");
			Assert.Equal("メッセージを入力してください", Label("Popup/Window/Message"));
			Assert.Equal(6, Seed.GuildBattle.Logs.Count);
		}
	}
}
