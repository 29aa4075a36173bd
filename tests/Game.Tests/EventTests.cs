using System.Linq;
using UnityEngine;
using Xunit;
using Program = Player.Program;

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

		readonly GameFixture game;

		public EventTests(GameFixture game) => this.game = game;

		static string Label(string path) => Program.Find(path).GetComponent<UILabel>().text;

		static bool Active(string path) => Program.Find(path)?.activeInHierarchy == true;

		static void Run(params string[] lines) => System.Array.ForEach(lines, line => Program.Run(line));

		// A new player on the event list of the quest menu; then the event in that place of the list (by display order).
		int OpenEvent(int index)
		{
			game.Relaunch(false);
			Run("tap Popup/Window/CancelButton", "wait 5", "send Title/UI/TitleManager OnStartTap", "wait 5",
				"send Title/Game OnEventQuestClick", "wait 3");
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
			Assert.Equal(new[] { EventContext.EventType.Ranking, EventContext.EventType.Normal, EventContext.EventType.ScoreRanking, EventContext.EventType.Delivery },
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
			Assert.Equal(new[] { "ボブ", "キャロル", "デイブ", "エレン", "ローラン" }, Column(RankingList, "nameLabel"));
			Assert.Equal("ミラx30000", Label(Ranking + "/rankingBonusList/table/1/grid/1/itemLabel"));

			Run("tap " + Ranking + "/rankingList/pagination/nextButton", "wait 3");
			Assert.Equal("6位", Label(RankingList + "/0000/rankingLabel"));
			Run("tap " + Ranking + "/rankingList/bonusRangeScrollView/table/0004/button", "wait 3");
			Assert.Equal(new[] { "ノエル", "リオ" }, Column(RankingList, "nameLabel"));

			Run("tap " + RankingList + "/0001/button", "wait 3");
			Assert.Equal("リオ", Label("Title/L2/PlayerInformationPanel/PlayerInformation/RightCategory/FriendDetail/Name/Text"));
		}
	}
}
