using System.Linq;
using Xunit;
using Program = Player.Program;
using static Game.Tests.Ui;

namespace Game.Tests
{
	/// <summary>The quest screens from the my page: chapter and area, stage and difficulty, helper, party, quest start.</summary>
	[Collection("Game")]
	public class QuestTests
	{
		const string Areas = "Title/L2/MainStoryChapterAreaSelect/AreaAnchor/Tween/Chapter1/Areas/";
		const string Stages = "Title/L2/StageSelect/StageListAnchor/Tween/Scroll View/grid";
		const string Difficulties = "Title/L2/StageSelect/DifficultyAnchor/Tween/Scroll View/grid";
		internal const string Helpers = "Title/L2/FriendSelect/ListTween/List/Scroll View/grid";

		readonly GameFixture game;

		public QuestTests(GameFixture game)
		{
			this.game = game;
		}

		internal static string[] Labels(string grid, string label)
		{
			var go = Program.Find(grid);
			Assert.True(go != null, "missing " + grid);
			return go.GetComponentsInChildren<UILabel>().Where(l => l.name == label).Select(l => l.text).ToArray();
		}

		// A new player at the my page; the battles' dice start the same every time.
		internal static void StartNewPlayer(GameFixture game)
		{
			game.Relaunch(false);
			UnityEngine.Random.InitState(1);
			Run("tap Popup/Window/CancelButton", "wait 5", "send Title/UI/TitleManager OnStartTap", "wait 5");
		}

		// From the my page to the difficulty list of the first stage (the newest) of the first area.
		internal static void OpenStage()
		{
			Run("send Title/Game OnQuestTap", "wait 3", "tap " + Areas + "1/button", "wait 3",
				"tap " + Stages + "/QuestListItem(Clone)/Quest", "wait 3");
		}

		// The difficulty (index into the list) to the helper select.
		internal static void OpenHelpers(int difficulty)
		{
			var items = Program.Find(Difficulties + "/QuestListItem(Clone)").transform.parent;
			items.GetChild(difficulty).Find("Quest").gameObject.SendMessage("OnClick");
			Run("wait 3");
		}

		[Fact]
		public void AreasOfTheChapterLeadToStagesAndTheirDifficulties()
		{
			StartNewPlayer(game);
			Run("send Title/Game OnQuestTap", "wait 3");
			Assert.Equal("1始まりの森", Label(Areas + "1/nameLabel"));
			Assert.Equal("2霧の湖", Label(Areas + "2/nameLabel"));

			Run("tap " + Areas + "1/button", "wait 3");
			Assert.Equal("始まりの森", Label("Title/L2/StageSelect/AreaInformationAnchor/areaTitleLabel"));
			Assert.Equal("達成率 0%", Label("Title/L2/StageSelect/AreaInformationAnchor/achievementLabel"));
			Run("send Title/L2/StageSelect/AreaInformationAnchor OnMissionClick", "wait 2");
			Assert.Equal(new[] { "ゼルx500", "ルナストーンx5" }, Labels("Title/L5/MissionPopUp/grid", "itemLabel"));
			Assert.Equal(new[] { "森の奥", "森の入口" }, Labels(Stages, "TitleLabel"));
			Assert.Equal(new[] { "ゴブリン", "スライム" }, Labels(Stages, "EnemyName"));

			Run("tap " + Stages + "/QuestListItem(Clone)/Quest", "wait 3");
			var difficulties = Program.Find(Difficulties + "/QuestListItem(Clone)").transform.parent.gameObject;
			Assert.Equal(new[] { "2", "3" }, difficulties.GetComponentsInChildren<UILabel>().Where(l => l.transform.parent.name == "Battle").Select(l => l.text));
			Assert.Equal(new[] { "5", "18" }, difficulties.GetComponentsInChildren<UILabel>().Where(l => l.transform.parent.name == "Stamina").Select(l => l.text));
		}

		[Fact]
		public void HelperAndPartySelectStartTheQuestAndSwitchToTheBattle()
		{
			StartNewPlayer(game);
			OpenStage();
			OpenHelpers(0);
			Assert.Equal("アリス", Labels(Helpers, "Name").First());
			Assert.Contains("ケン", Labels(Helpers, "Name"));
			Run("tap " + Helpers + "/FriendSelectItem(Clone)/Friend", "wait 3");
			Assert.Equal("森の奥 (スタンダード)", Label("Title/L2/PartySelect/tween/Title/Label"));
			Assert.Equal("パーティ1", Label("Title/L2/PartySelect/tween/partyList/Scroll View/Carousel/PartySelectItem(Clone)/PartyNumber"));

			Run("send Title/L2/PartySelect OnQuestStartClick", "wait 5");
			Assert.Equal("BattleController", GameKit.LocateService.Instance.CurrentControllerName);
			Assert.Equal(15, UserService.Instance.Player.CurrentStamina);
			Assert.Equal(11, UserService.Instance.ChallengingQuest.questId);
			GameFixture.Wait(UserService.Instance.PrepareFriends());
			Assert.Equal(System.DateTime.Today, UserService.Instance.Friends.First(f => f.Name == "アリス").HelpedAt.Date);
		}

		// Sends one request of the game's API and waits for the answer.
		static void Send(API.Request request, System.Action<API.Response> done = null)
		{
			var requester = new API.Requester();
			var promise = requester.Add(request).Done(res => {
				if (done != null) {
					done(res);
				}
			});
			requester.Start();
			GameFixture.Wait(promise);
		}

		// Spends AP on a quest start (its answer applied as the party select does), then opens the hard difficulty (18 AP).
		void StartTheHardQuestWithTooLittleAp()
		{
			var request = QuestStartHelper.CreateRequest((int)Battle.GameType.Solo, 11, 1, null);
			Send(request, res => QuestStartHelper.UpdateFromResponse(request, (API.QuestStartResponse)res));
			OpenStage();
			OpenHelpers(1);
			Run("tap " + Helpers + "/FriendSelectItem(Clone)/Friend", "wait 3", "send Title/L2/PartySelect OnQuestStartClick", "wait 3",
				"tap Title/L5/APConfirmationMessagePopUp/PopUp/Lunastone", "wait 2");
			Assert.Equal("クエストを実行するAPが足りません。ルナストーンを5個消費してAPを回復しますか？(現在の所持個数50個)", Label("Popup/Window/Message"));
			Run("tap Popup/Window/OKButton", "wait 3");
		}

		[Fact]
		public void TooLittleApIsCuredWithStonesAndTheQuestStarts()
		{
			StartNewPlayer(game);
			StartTheHardQuestWithTooLittleAp();
			Assert.Equal("APを全回復しました。", Label("Popup/Window/Message"));
			Assert.Equal("20/20", Label("Title/Game/headerObject/Stamina/StaminaNumber"));
			Assert.Equal("45", Label("Title/Game/headerObject/RightBG/LunaStone"));

			Run("tap Popup/Window/OKButton", "send Title/L2/PartySelect OnQuestStartClick", "wait 5");
			Assert.Equal("BattleController", GameKit.LocateService.Instance.CurrentControllerName);
			Assert.Equal(2, UserService.Instance.Player.CurrentStamina);
		}

		[Fact]
		public void CuringWithTooFewStonesOffersTheShop()
		{
			StartNewPlayer(game);
			for (int i = 0; i < 10; i++) {
				Send(new API.CureStaminaRequest());
			}
			StartTheHardQuestWithTooLittleAp();
			Assert.Equal("ルナストーンが足りません。\nショップへ行きますか？", Label("Title/L5/SelectPopup/PopUp/Text/ConfirmationText"));
		}

		[Fact]
		public void AcceptingTheResumePromptBringsTheQuestBackAsItWas()
		{
			const string Monster = "Title/UnitManager/Monster/1/unitNav/hpGauge/label";
			StartNewPlayer(game);
			OpenStage();
			OpenHelpers(0);
			Run("tap " + Helpers + "/FriendSelectItem(Clone)/Friend", "wait 3", "send Title/L2/PartySelect OnQuestStartClick", "wait 8",
				"tap Battle/BattleManager/uiLayer/footer/turnOverlay/attackButton", "wait 5");
			var hp = Label(Monster);
			Assert.NotEqual("300", hp);

			game.Relaunch(true);
			Run("wait 5", "send Title/UI/TitleManager OnStartTap", "wait 5");
			Assert.Equal("中断したクエストがあります。再開しますか？", Label("Popup/Window/Message"));
			Run("tap Popup/Window/OKButton", "wait 10");
			Assert.Equal("BattleController", GameKit.LocateService.Instance.CurrentControllerName);
			Assert.Equal("1/2", Label("Battle/BattleManager/uiLayer/header/waveNumberLabel"));
			Assert.Equal(hp, Label(Monster));
		}

		[Fact]
		public void QuestInfoShowsTheBossMonstersAndDropsOfEachDifficulty()
		{
			const string Info = "Title/L5/QuestInfoPopup/PopUp/";
			StartNewPlayer(game);
			OpenStage();
			var items = Program.Find(Difficulties + "/QuestListItem(Clone)").transform.parent;
			items.GetChild(1).Find("Quest/InfoButton").gameObject.SendMessage("OnClick");
			Run("wait 3");
			Assert.Equal("森の奥", Label(Info + "StageName"));
			Assert.Equal(new[] { "スタンダード", "エキスパート" }, Labels(Info + "Tab", "Label"));
			Assert.Equal(new[] { 1, 3, 0 }, Counts(Info + "Scroll View/InfoDetail"));

			Run("tap " + Info + "Tab/0", "wait 2");
			Assert.Equal(new[] { 1, 1, 2 }, Counts(Info + "Scroll View/InfoDetail"));

			// 森の入口's slime drops a regalia (the quest info gives it no quality): listed beside the book.
			var slime = game.Server.State.Seed.QuestBattles.Single(b => b.QuestId == 1).Waves[0].Enemies[0];
			slime.Drop = new GameServer.Drop { Type = "regalia", TypeId = (int)ItemType.Regalia, ItemId = 1, Name = "騎士の剣", Count = 1,
				Params = new System.Collections.Generic.Dictionary<string, object> { ["type_id"] = 1 } };
			try {
				Run("tap " + Info + "Close", "wait 1", "send Title/Game OnQuestTap", "wait 3", "tap " + Areas + "1/button", "wait 3",
					"tap " + Stages + "/QuestListItem(Clone)[1]/Quest", "wait 3", "tap " + Difficulties + "/QuestListItem(Clone)/Quest/InfoButton", "wait 3");
			} finally {
				slime.Drop = null;
			}
			Assert.Equal("森の入口", Label(Info + "StageName"));
			Assert.Equal(new[] { 1, 1, 2 }, Counts(Info + "Scroll View/InfoDetail"));
		}

		// Bosses, monsters and items listed in the quest info.
		static int[] Counts(string detail)
		{
			return new[] { "Boss", "Monsters", "Items" }.Select(part => Program.Find(detail + "/" + part).transform.Cast<UnityEngine.Transform>()
				.Count(t => t.name.EndsWith("(Clone)"))).ToArray();
		}

		[Fact]
		public void SubStoryTrialAndDemoMenusListTheirAreasAndASubStoryWaitsForItsCondition()
		{
			const string Menu = "Title/L2/TrialQuestSelect/AreaAnchor/Tween/Scroll View/grid/EventListItem(Clone)";
			StartNewPlayer(game);
			Run("send Title/Game OnQuestTap", "wait 3", "send Title/Game OnSubStoryQuestClick", "wait 3", "tap " + Menu + "[0]/uiButton", "wait 3",
				"tap Title/L2/SubStoryChapterSelect/ListAnchor/Tween/Scroll View/grid/EventListItem(Clone)/uiButton", "wait 3");
			const string SubStoryArea = "Title/L2/StageSelect/EventChapterListAnchor/Tween/Scroll View/grid/0/";
			Assert.Equal("在りし日の故郷", Label(SubStoryArea + "chapterLabel"));
			Assert.False(Program.Find(SubStoryArea + "button").GetComponent<UIButton>().isEnabled);

			Run("send Title/Game OnQuestTap", "wait 3", "send Title/Game OnSubStoryQuestClick", "wait 3", "tap " + Menu + "[1]/uiButton", "wait 3");
			Assert.Equal(1, Program.Find("Title/L2/TrialQuestChapterSelect/AreaAnchor/Tween/Scroll View/grid").transform.childCount);

			Run("send Title/Game OnDemoQuestClick", "wait 3");
			Assert.Equal(new[] { "体験の森" }, Labels("Title/L2/DemoQuestAreaSelect/AreaAnchor/Tween/Scroll View/grid", "TitleLabel"));
		}

		[Fact]
		public void AScoreStageShowsItsRankingAndScoreBonuses()
		{
			const string Panel = "Title/L2/StageScoreRankingPanel/";
			StartNewPlayer(game);
			Run("send Title/Game OnQuestTap", "wait 3", "tap " + Areas + "1/button", "wait 3", "tap " + Stages + "/QuestListItem(Clone)/Quest/Button", "wait 3");
			Assert.Equal("0pt", Label(Panel + "rankingList/scoreLabel"));
			Assert.Equal("ボブ", Label(Panel + "rankingList/rankingScrollView/table/0000/nameLabel"));
			Assert.Equal("2,400pt", Label(Panel + "rankingList/rankingScrollView/table/0000/pointLabel"));
			Assert.Equal(new[] { "ルナストーンx5", "ゼルx1,000" }, Labels(Panel + "bonusList/scrollView/table", "itemLabel"));
			Assert.Equal(new[] { "5,000pt以上", "1,000pt以上" }, Labels(Panel + "bonusList/scrollView/table", "pointLabel"));
		}

		[Fact]
		public void AKeyOpensALockedWeekAreaForItsMinutes()
		{
			const string Week = "/AreaAnchor/Tween/Scroll View/grid";
			StartNewPlayer(game);
			Run("send Title/Game OnQuestTap", "wait 3", "send Title/Game OnWeekQuestClick", "wait 3");
			Assert.Equal(2, Program.Find("Title/L2/WeekQuestAreaSelect" + Week).transform.childCount);

			Run("tap Title/L2/WeekQuestAreaSelect" + Week + "/EventListItem(Clone)[1]/uiButton", "wait 3",
				"tap Title/L2/UnlockQuestAreaSelect" + Week + "/EventListItem(Clone)/uiButton", "wait 2");
			Assert.Equal("現在銀の鍵を2個所持しています\n鍵を1個使用して\nクエストを解放しますか？\n挑戦可能時間：15分", Label("Popup/Window/Message"));
			Run("tap Popup/Window/OKButton", "wait 3");
			Assert.Equal(3, Program.Find("Title/L2/WeekQuestAreaSelect" + Week).transform.childCount);
			Assert.Equal("あと15分", Labels("Title/L2/WeekQuestAreaSelect" + Week, "timeLabel")[0]);
			Assert.Equal(14, UserService.Instance.Player.UnlockQuestInformation.LastUnlockAreaId);
			Assert.Equal(1, UserService.Instance.GetItemCount(ItemType.UnlockQuestItem, 1));
		}

		[Fact]
		public void AHalfApCampaignHalvesTheCostOfTheWeekQuests()
		{
			StartNewPlayer(game);
			Run("send Title/Game OnQuestTap", "wait 3", "send Title/Game OnWeekQuestClick", "wait 3",
				"tap Title/L2/WeekQuestAreaSelect/AreaAnchor/Tween/Scroll View/grid/EventListItem(Clone)[0]/uiButton", "wait 3");
			Assert.Equal("曜日の遺跡", Label("Title/L2/StageSelect/AreaInformationAnchor/areaTitleLabel"));
			Assert.Equal("3", Label(Difficulties + "/QuestListItem(Clone)/Quest/Stamina/Label"));

			OpenHelpers(0);
			Run("tap " + Helpers + "/FriendSelectItem(Clone)/Friend", "wait 3", "send Title/L2/PartySelect OnQuestStartClick", "wait 5");
			Assert.Equal("BattleController", GameKit.LocateService.Instance.CurrentControllerName);
			Assert.Equal(17, UserService.Instance.Player.CurrentStamina);
		}

		[Fact]
		public void ClearingTheFirstChaptersLastStageOpensTheSecondChapter()
		{
			const string Attack = "Battle/BattleManager/uiLayer/footer/turnOverlay/attackButton";
			using var server = GameFixture.StartServer();
			game.Relaunch(false, server);
			UnityEngine.Random.InitState(1);
			Run("tap Popup/Window/CancelButton", "wait 5");
			TakeOver("AB12CD34EF", "kishi1234");
			Run("tap Popup/Window/OKButton", "wait 5", "send Title/UI/TitleManager OnStartTap", "wait 5", "touch", "wait 1",
				"send Title/Game OnQuestTap", "wait 3", "tap " + Areas + "2/button", "wait 3", "tap " + Stages + "/QuestListItem(Clone)/Quest", "wait 3");
			OpenHelpers(0);
			// アリス fights 湖の祠 with パーティ2 by attacks, her auto battle turned off as it comes.
			const string Auto = "Battle/BattleManager/uiLayer/header/autoButton/button";
			const string Carousel = "Title/L2/PartySelect/tween/partyList/Scroll View/Carousel";
			Run("tap " + Helpers + "/FriendSelectItem(Clone)/Friend", "wait 3", "send " + Carousel + " CenterOnImmediately " + Carousel + "/PartySelectItem(Clone)[1]",
				"send Title/L2/PartySelect OnQuestStartClick");
			for (int i = 0; i < 100 && Program.Find(Auto) == null; i++) {
				Run("wait 0.1");
			}
			Run("wait 0.5", "tap " + Auto, "wait 8");
			Assert.False(BattleManager.Instance.Battle.Timer.IsAuto);
			for (int i = 0; i < 100 && Program.Find("Battle/L4/questClear(Clone)") == null; i++) {
				Run("tap " + Attack, "wait 3");
			}
			Run("tap Battle/L4/questClear(Clone)", "wait 10", "send Title/L2/NewQuestResultPanel OnPress true", "wait 3",
				"send Title/L2/NewQuestResultPanel OnPress true", "wait 3", "send Title/L2/NewQuestResultPanel OnPress true", "wait 3",
				"tap Title/L5/MultiFriendPopup/okButton", "wait 3", "tap Title/L5/CaravanEventQuestResultPopup/okButton", "wait 1",
				"tap Title/L2/NewQuestResultPanel/QuestResult/Button/EndButton", "wait 8");

			const string Select = "Title/L2/MainStoryChapterAreaSelect/";
			Assert.Equal("3風の谷", Label(Select + "AreaAnchor/Tween/Chapter2/Areas/1/nameLabel"));
			Assert.True(Active(Select + "ChapterSelect/Arrow/ArrowR"));
			Assert.Equal(3, UserService.Instance.Player.MainStoryAreaId);
			Assert.Equal(new[] { 4 }, UserService.Instance.StageMap.Values.Where(s => s.Master.AreaId == 3).Select(s => s.Id));
			// The experience went to the party played (s2 and s4), not to パーティ1.
			int exp = server.State.Seed.QuestBattles.Single(b => b.QuestId == 3).UnitExp;
			Assert.Equal(new[] { 52000, 31000 + exp, 27000, 6000 + exp }, server.State.FindPlayer("seedplayer0001").Units.Take(4).Select(u => u.TotalExp));

			// An arrow tapped while the dial turns back after a touch that was no flick is let go; the arrows turn the dial after it.
			Program.Find(Select + "ChapterSelect/Footer/Panel").GetComponent<FlickComponent>().onRelease(false);
			Program.Find(Select + "ChapterSelect/Arrow/ArrowR").SendMessage("OnClick");
			Run("wait 1", "tap " + Select + "ChapterSelect/Arrow/ArrowR", "wait 2");
			Assert.Equal(1, Program.Find(Select.TrimEnd('/')).GetComponent<ChapterAreaSelectPage>().chapterId);
		}

		[Fact]
		public void ATrialTowerQuestOffersItsNpcHelpersAndStarts()
		{
			StartNewPlayer(game);
			Run("send Title/Game OnQuestTap", "wait 3", "send Title/Game OnSubStoryQuestClick", "wait 3",
				"tap Title/L2/TrialQuestSelect/AreaAnchor/Tween/Scroll View/grid/EventListItem(Clone)[1]/uiButton", "wait 3",
				"tap Title/L2/TrialQuestChapterSelect/AreaAnchor/Tween/Scroll View/grid/EventListItem(Clone)/uiButton", "wait 3",
				"tap Title/L2/StageSelect/EventChapterListAnchor/Tween/Scroll View/grid/0/button", "wait 3",
				"tap Title/L2/StageSelect[1]/StageListAnchor/Tween/Scroll View/grid/QuestListItem(Clone)/Quest", "wait 3");
			Assert.Equal(new[] { "聖女セシリア", "盾騎士ガルド" }, Labels(Helpers, "Name"));

			Run("tap " + Helpers + "/FriendSelectItem(Clone)/Friend", "wait 3");
			Assert.Equal("塔の入口", Label("Title/L2/PartySelect/tween/Title/Label"));
			Run("send Title/L2/PartySelect OnQuestStartClick", "wait 8");
			Assert.Equal("1/3", Label("Battle/BattleManager/uiLayer/header/waveNumberLabel"));
		}
	}
}
