using System.Linq;
using UnityEngine;
using Xunit;
using Program = Player.Program;
using static Game.Tests.Ui;

namespace Game.Tests
{
	/// <summary>Events from the my page's quest menu: the event list, ranking, normal, score ranking and delivery events.</summary>
	[Collection("Game")]
	public class EventTests
	{
		const string Select = "Title/L2/EventSelectPanel/ListAnchor/Tween/Scroll View/grid";
		const string Top = "Title/L2/EventTopPanel";
		const string Ranking = "Title/L2/EventRankingPanel";
		const string RankingList = Ranking + "/rankingList/rankingScrollView/table";
		const string Caravan = "Title/L2/CaravanEventTopPanel";
		const string HowToPlay = "Title/L5/EventHowToPlayPopup/okButton";
		const string Areas = "Title/L2/StageSelect/EventChapterListAnchor/Tween/Scroll View/grid";

		readonly GameFixture game;

		public EventTests(GameFixture game) => this.game = game;

		// A new player on the event list of the quest menu (of the fixture's server or the one given); then the event in that place of the list (by display order).
		int OpenEvent(int index, GameServer.Server server = null)
		{
			game.StartNewPlayer(server);
			Run("send Title/Game OnEventQuestClick", "wait 3");
			var list = Program.Find(Select).transform;
			var count = list.childCount;
			list.GetChild(index).Find("uiButton").SendMessage("OnClick");
			Run("wait 5");
			return count;
		}

		static string[] Column(string path, string label)
		{
			var t = Program.Find(path).transform;
			return Enumerable.Range(0, t.childCount).Select(i => t.GetChild(i).Find(label).GetComponent<UILabel>().text).ToArray();
		}

		[Fact]
		public void EventListAfterLoginOpensTheRankingEventsTop()
		{
			Assert.Equal(4, OpenEvent(0));
			Assert.Equal(new[] { EventContext.EventType.Ranking, EventContext.EventType.Normal, EventContext.EventType.ScoreRanking, EventContext.EventType.Delivery, EventContext.EventType.Ranking },
				UserService.Instance.EventMap.Values.OrderBy(e => e.DisplayOrder).Select(e => e.Type));
			Assert.Equal("未参加", Label(Top + "/rankingSummary/rankLabel"));
			Assert.Equal("ミラ×5000", Label(Top + "/scoreSummary/nextBonusLabel"));
			Assert.Equal("達成度 0/100", Label(Top + "/scoreSummary/progressLabel"));
		}

		[Fact]
		public void RankingPagesRangesBonusesAndAPlayersDetail()
		{
			OpenEvent(0);
			Run("tap " + Top + "/scoreSummary/detailButton", "wait 2");
			Assert.Equal(new[] { "ミラ×5000", "ルナストーン×10", "コールチケット×1" }, Column("Title/L5/EventBonusListPopUp/grid", "itemLabel"));

			Run("tap " + Top + "/rankingSummary/rankingButton", "wait 3");
			Assert.Equal("未参加", Label(Ranking + "/selfRankingItem/rankingLabel"));
			Assert.Equal(new[] { "ケン", "キャロル", "デイブ", "エレン", "ローラン" }, Column(RankingList, "nameLabel"));
			Assert.Equal("ミラx30000", Label(Ranking + "/rankingBonusList/table/1/grid/1/itemLabel"));

			Run("tap " + Ranking + "/rankingList/pagination/nextButton", "wait 3");
			Assert.Equal("6位", Label(RankingList + "/0000/rankingLabel"));
			Run("tap " + Ranking + "/rankingList/bonusRangeScrollView/table/0004/button", "wait 3");
			Assert.Equal(new[] { "ノエル", "リオ" }, Column(RankingList, "nameLabel"));

			Run("tap " + RankingList + "/0001/button", "wait 3");
			Assert.Equal("リオ", Label("Title/L2/PlayerInformationPanel/PlayerInformation/RightCategory/FriendDetail/Name/Text"));

			// Back to the top, then the rankings again: their first page anew.
			Run("back", "back", "tap " + Top + "/rankingSummary/rankingButton", "wait 3");
			Assert.Equal(new[] { "ケン", "キャロル", "デイブ", "エレン", "ローラン" }, Column(RankingList, "nameLabel"));
			Assert.Equal("未参加", Label(Ranking + "/selfRankingItem/rankingLabel"));
		}

		[Fact]
		public void NormalEventQuestFromTheAreaSelectIsPlayedToItsPointsPopup()
		{
			OpenEvent(1);
			Assert.Equal("ミラ×2000", Label("Title/L2/NormalEventTopPanel/scoreSummary/nextBonusLabel"));
			Run("tap " + HowToPlay, "wait 1", "send Title/L2/NormalEventTopPanel OnClickQuest", "wait 3");
			Assert.Equal(new[] { "祭典祭りの広場", "収穫実りの森" }, Column(Areas, "nameLabel"));

			Run("tap " + Areas + "/1/button", "wait 3",
				"tap Title/L2/StageSelect/StageListAnchor/Tween/Scroll View/grid/QuestListItem(Clone)/Quest", "wait 3",
				"tap Title/L2/StageSelect/DifficultyAnchor/Tween/Scroll View/grid/QuestListItem(Clone)/Quest", "wait 3",
				"tap Title/L2/FriendSelect/ListTween/List/Scroll View/grid/FriendSelectItem(Clone)/Friend", "wait 3");
			Assert.Equal("果樹園 (スタンダード)", Label("Title/L2/PartySelect/tween/Title/Label"));
			Run("send Title/L2/PartySelect OnQuestStartClick", "wait 5");
			Assert.Equal("BattleController", GameKit.LocateService.Instance.CurrentControllerName);
			Assert.Equal(102111, UserService.Instance.ChallengingQuest.questId);
			PlayToTheEventPopup("Battle/L4");
			const string Popup = "Title/L5/EventQuestResultPopup/";
			Assert.Equal("50pt", Label(Popup + "acquirePointLabel"));
			Assert.Equal("50pt", Label(Popup + "totalPointLabel"));
			Assert.Equal("ミラ×2000", Label(Popup + "nextBonusNameLabel"));
			Assert.Equal("150pt", Label(Popup + "nextBonusPointLabel"));

			Run("tap " + Popup + "okButton", "wait 1", "tap Title/L2/NewQuestResultPanel/QuestResult/Button/EndButton", "wait 5");
			Assert.False(Active("Title/L5/EventQuestResultPopup"));
			Assert.True(Active("Title/L2/StageSelect/StageListAnchor"));
			Assert.Equal(50, UserService.Instance.GetEventById(2).UserData.Point);
			Run("back", "wait 2");
			Assert.Equal(new[] { "祭典祭りの広場", "収穫実りの森" }, Column(Areas, "nameLabel"));
		}

		// From an event's top (through its area list when it has several) to the battle of a quest of its first area, the difficulty by its place.
		static void StartEventQuest(string top, bool areas, int difficulty)
		{
			Run("tap " + HowToPlay, "wait 1", "send " + top + " OnClickQuest", "wait 3");
			if (areas) {
				Run("tap " + Areas + "/1/button", "wait 3");
			}
			Run("tap Title/L2/StageSelect/StageListAnchor/Tween/Scroll View/grid/QuestListItem(Clone)/Quest", "wait 3");
			QuestTests.OpenHelpers(difficulty);
			Run("tap " + QuestTests.Helpers + "/FriendSelectItem(Clone)/Friend", "wait 3", "send Title/L2/PartySelect OnQuestStartClick", "wait 8");
		}

		[Fact]
		public void ARankingEventQuestCountsThePartysPickupUnitsAndTheFever()
		{
			using var server = GameFixture.StartServer();
			OpenEvent(0, server);
			// 決闘の丘's expert quest (10 AP) always fevers; the party's 剣士レオン (2倍) and 盾騎士ガルド (1.5倍) are the event's pickups.
			StartEventQuest(Top, true, 1);
			PlayToTheEventPopup("Battle/L4");
			const string Popup = "Title/L5/EventQuestResultPopup/";
			Assert.Equal("100pt", Label(Popup + "basePointLabel"));
			Assert.Equal("×1.5", Label(Popup + "feverRateLabel"));
			Assert.Equal("×2.5", Label(Popup + "rareRateLabel"));
			Assert.Equal("375pt", Label(Popup + "acquirePointLabel"));
		}

		[Fact]
		public void AScoreRankingQuestKeepsTheBestScoreAndTheTopShowsThePercentile()
		{
			const string ScoreTop = "Title/L2/ScoreRankingEventTopPanel";
			using var server = GameFixture.StartServer();
			OpenEvent(2, server);
			StartEventQuest(ScoreTop, false, 0);
			PlayToTheEventPopup("Battle/L4");
			// The score (damage and 100 a combo) times the pickup 弓使いミナ's 1.2 is the event's points.
			const string Popup = "Title/L5/QuestScorePopup/";
			Assert.Equal(new[] { "ピックアップボーナス" }, QuestTests.Labels(Popup + "specialBonusGrid", "nameLabel"));
			var best = UserService.Instance.GetEventById(3).UserData.Point;
			Assert.Equal(best.ToString("N0") + "pt", Label(Popup + "totalPointLabel"));
			Run("tap " + Popup + "okButton", "wait 1", "tap Title/L2/NewQuestResultPanel/QuestResult/Button/EndButton", "wait 5",
				"send Title/Game OnBackTap", "wait 3");
			Assert.Equal("上位100％", Label(ScoreTop + "/distributionView/rankLabel"));

			// A lower score is not kept.
			var start = QuestStartHelper.CreateRequest((int)Battle.GameType.Solo, 103111, 1, null);
			API.QuestStartResponse started = null;
			GameFixture.Wait(API.Requester.StartWith(start).Done(r => started = (API.QuestStartResponse)r));
			var request = new API.QuestResultRequest { GameType = (int)Battle.GameType.Solo, QuestId = 103111, QuestSessionId = started.QuestSessionId, Cleared = true };
			request.ScoreData["damage_total"] = 100;
			request.ScoreData["combo_max"] = 1;
			API.QuestResultResponse result = null;
			GameFixture.Wait(API.Requester.StartWith(request).Done(r => result = (API.QuestResultResponse)r));
			Assert.Equal(240, result.Score.TotalPoint);
			Assert.Equal(best, result.Score.BestPoint);
			Assert.Equal(best, result.Score.RankingPoint.Point);
		}

		// The auto battle to its clear, then the quest result's pages and the friend popup, up to the event's own popup.
		static void PlayToTheEventPopup(string l4)
		{
			Run("tap Battle/BattleManager/uiLayer/header/autoButton/button", "wait 90", "tap " + l4 + "/questClear(Clone)", "wait 10",
				"send Title/L2/NewQuestResultPanel OnPress true", "wait 3", "send Title/L2/NewQuestResultPanel OnPress true", "wait 3",
				"send Title/L2/NewQuestResultPanel OnPress true", "wait 3", "tap Title/L5/MultiFriendPopup/okButton", "wait 5");
		}

		[Fact]
		public void AQuestDuringTheDeliveryEventBringsItsDeliveryItems()
		{
			QuestTests.StartNewPlayer(game);
			OpenFromNews(4);
			Run("tap Title/L4/Story", "wait 2", "tap Title/L4/Story", "wait 3", "tap " + HowToPlay, "wait 1", "send " + Caravan + " OnClickQuest", "wait 3",
				"tap Title/L2/MainStoryChapterAreaSelect/AreaAnchor/Tween/Chapter1/Areas/1/button", "wait 3",
				"tap Title/L2/StageSelect/StageListAnchor/Tween/Scroll View/grid/QuestListItem(Clone)[1]/Quest", "wait 3");
			QuestTests.OpenHelpers(0);
			// 森の入口, not a score stage (whose result shows its score): its story first, then the battle.
			Run("tap " + QuestTests.Helpers + "/FriendSelectItem(Clone)/Friend", "wait 3", "send Title/L2/PartySelect OnQuestStartClick", "wait 8",
				"tap Title/L4/Story", "wait 2", "tap Title/L4/Story", "wait 8");
			// The delivery's story made a Title/L4, the L4 that the clear's animation finds first.
			PlayToTheEventPopup("Title/L4");
			const string Popup = "Title/L5/CaravanEventQuestResultPopup/";
			Assert.Equal("交易品", Label(Popup + "deliveryItemNameLabel"));
			Assert.Equal("50個獲得", Label(Popup + "basePointLabel"));
			Assert.Equal("50個", Label(Popup + "acuirePointLabel"));
			Assert.True(Active(Popup + "unitTransform/2/Rare/3"));

			Run("tap " + Popup + "okButton", "wait 1", "tap Title/L2/NewQuestResultPanel/QuestResult/Button/EndButton", "wait 5");
			OpenFromNews(4);
			Assert.Equal("400", Label(Caravan + "/bonusSummary/pointLabel"));
		}

		[Fact]
		public void ScoreRankingTopListsItsBonusUnits()
		{
			OpenEvent(2);
			Assert.Equal("達成度 0/300", Label("Title/L2/ScoreRankingEventTopPanel/scoreSummary/progressLabel"));
			Run("tap Title/L2/ScoreRankingEventTopPanel/information/bonusUnitButton", "wait 3");
			const string Units = "Title/L2/EventBonusUnitListPanel/scrollView/table";
			Assert.Equal(new[] { "弓使いミナ" }, Column(Units, "nameLabel"));
			Assert.Equal("スコア1.2倍", Label(Units + "/0000/descriptionLabel"));
		}

		// An event from the news' link (its ui_id is the event's id).
		static void OpenFromNews(int eventId)
		{
			Run("send Title/Game OnInformationClick", "wait 3", "send Title/L5/InformationPopUp/browser Load uniwebview://event?ui_id=" + eventId, "wait 5");
		}

		[Fact]
		public void AnEndedRankingEventShowsTheResultOnceAndNoQuest()
		{
			game.Relaunch(false);
			Run("tap Popup/Window/CancelButton", "wait 5");
			TakeOver("AB12CD34EF", "kishi1234");
			Run("tap Popup/Window/OKButton", "wait 5", "send Title/UI/TitleManager OnStartTap", "wait 5");
			OpenFromNews(5);
			Assert.Equal("2位入賞", Label("Title/L5/EventResultPopup/rankLabel"));
			Assert.Equal("1,800pt", Label("Title/L5/EventResultPopup/pointLabel"));
			Assert.Equal("イベントは終了しました。", Label(Top + "/cautionLabel"));
			Assert.False(Program.Find(Top + "/questButton").GetComponent<UIButton>().isEnabled);

			Run("send Title/L5/EventResultPopup OnPress", "wait 1", "send Title/Game OnHomeTap", "wait 3");
			Assert.False(Active("Title/L5/EventResultPopup"));
			OpenFromNews(5);
			Assert.Equal("2位", Label(Top + "/rankingSummary/rankLabel"));
			Assert.False(Active("Title/L5/EventResultPopup"));
		}

		[Fact]
		public void DeliveriesSpendPointsDrawTheLineupAndGiveBonusesWithTheirStory()
		{
			game.StartNewPlayer();
			OpenFromNews(4);
			Assert.Equal("隊商の荷を届けてほしい。", Label("Title/L4/Story/Window/Wood/Label"));
			Run("tap Title/L4/Story", "wait 2", "tap Title/L4/Story", "wait 3", "tap " + HowToPlay, "wait 1");
			Assert.Equal("交易品を届けてくれないか？", Label(Caravan + "/navigator/naviTextLabel"));
			Assert.Equal("3回納品", Label(Caravan + "/bonusSummary/multiDeliveryTitleLabel"));

			Run("tap " + Caravan + "/bonusSummary/multiDeliveryButton", "wait 1");
			Assert.Equal("300個を消費して\n3回納品しますか？", Label("Popup/Window/Message"));
			Run("tap Popup/Window/OKButton", "wait 3", "touch", "wait 3", "touch", "touch", "touch", "wait 3");
			Assert.Equal("おかげで街がにぎわってきた。", Label("Title/L4/Story/Window/Wood/Label"));
			Run("tap Title/L4/Story", "wait 3");
			Assert.Equal("納品所 Lv.2", Label(Caravan + "/scoreSummary/levelLabel"));
			Assert.Equal("3/6", Label(Caravan + "/scoreSummary/countLabel"));
			Assert.Equal("弓使いミナ×1", Label(Caravan + "/bonusSummary/nextBonusItemNameLabel"));
			Assert.Equal("1,500", Label("Title/Game/headerObject/RightBG/Mira"));
			Assert.Equal("56", Label("Title/Game/headerObject/RightBG/LunaStone"));
			Assert.False(Program.Find(Caravan + "/bonusSummary/singleDeliveryButton").GetComponent<UIButton>().isEnabled);

			Run("tap " + Caravan + "/information/gachaDetailButton", "wait 3");
			Assert.Equal(new[] { "ノーマル", "レア" }, Column("Title/L2/DeliveryEventGachaDetailListPanel/table", "categoryLabel"));

			game.Relaunch(true);
			Run("wait 5", "send Title/UI/TitleManager OnStartTap", "wait 5");
			OpenFromNews(4);
			Assert.False(Active("Title/L4/Story"));
			Assert.False(Active("Title/L5/EventHowToPlayPopup"));
			Assert.Equal("50", Label(Caravan + "/bonusSummary/pointLabel"));
		}
	}
}
