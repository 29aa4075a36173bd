using System.Linq;
using UnityEngine;
using Xunit;
using Program = Player.Program;

namespace Game.Tests
{
	/// <summary>The gacha from the my page, driven from the Player: top, lineup, calls and tickets.</summary>
	[Collection("Game")]
	public class GachaTests
	{
		const string Category = "Title/L2/CallCategoryPanel/CallCategory/CategoryAnchor/CategoryTween/Category/WrapContents/";
		const string Tab = "Title/L2/CallCategoryPanel/CallCategory/CategoryAnchor/CategoryTween/Tab/WrapContents/";

		readonly GameFixture game;

		public GachaTests(GameFixture game)
		{
			this.game = game;
		}

		static string Label(string path)
		{
			var go = Program.Find(path);
			Assert.True(go != null, "missing " + path);
			return go.GetComponent<UILabel>().text;
		}

		static bool Active(string path)
		{
			var go = Program.Find(path);
			return go != null && go.activeInHierarchy;
		}

		static void Run(params string[] lines)
		{
			foreach (var line in lines) {
				Program.Run(line);
			}
		}

		void OpenGachaTop()
		{
			game.Relaunch(false);
			Run("tap Popup/Window/CancelButton", "wait 5", "send Title/UI/TitleManager OnStartTap", "wait 5",
				"send Title/Game OnGachaTap", "wait 5");
		}

		static int UnitCount
		{
			get { return UserService.Instance.UnitMap.Count; }
		}

		[Fact]
		public void GachaTopShowsTheCategoriesCostsFreeCallsAndCampaigns()
		{
			OpenGachaTop();

			Assert.Equal("400", Label(Category + "0/callPointLabel"));
			Assert.Equal("1日1回無料でコール", Label(Category + "0/leftButton/label"));
			Assert.Equal("無料でコール", Label(Category + "1/leftButton/titleLabel"));
			Assert.Equal("1日1回無料", Label(Category + "1/leftButton/popupLabel"));
			Assert.Equal("チケットコールへ", Label(Category + "2/centerButton/titleLabel"));
			Assert.Equal("500個で10コール", Label(Category + "3/rightButton/label"));
			Assert.True(Active(Category + "3/saleSprite"));
			Assert.True(Active(Tab + "0/CommonBadge/Free"));
			Assert.Equal("50", Label("Title/L2/CallCategoryPanel/LunaStone/Label"));

			Run("tap " + Tab + "3", "wait 2");
			Assert.Equal("期間限定の10連コールです。", Label("Title/L2/CallCategoryPanel/CallCategory/BalloonAnchor/BalloonTween/Label"));
		}

		[Fact]
		public void LineupListsTheUnitsOfEachRarityAndBackReturnsToTheTop()
		{
			const string List = "Title/L2/CallDetailPanel/CallDetail/List/";
			OpenGachaTop();

			Run("tap " + Category + "1/lineupButton", "wait 3");
			Assert.Equal("聖女セシリア", Label(List + "5/Scroll View/grid/CallDetailItem(Clone)/Name"));
			Run("tap Title/L2/CallDetailPanel/CallDetail/Tab/4", "wait 2");
			var names = Program.Find(List + "4/Scroll View/grid").GetComponentsInChildren<UILabel>().Where(l => l.name == "Name").Select(l => l.text);
			Assert.Equal(new[] { "魔導士ルカ", "槍兵ジン" }, names);
			Assert.Equal("HP:4600", Label(List + "4/Scroll View/grid/CallDetailItem(Clone)/Hp"));

			Run("send Title/Game OnBackTap", "wait 3");
			Assert.True(Active(Category + "1/lineupButton"));
			Assert.False(Active("Title/L2/CallDetailPanel"));
		}

		[Fact]
		public void FreeCallDrawsAUnitFromTheLineupAndItJoinsTheUnits()
		{
			OpenGachaTop();
			var before = UnitCount;

			Run("tap " + Category + "0/leftButton/button", "wait 1");
			Assert.Equal("無料コールを実行します。\nよろしいですか？", Label("Popup/Window/Message"));
			Run("tap Popup/Window/OKButton", "wait 1");
			Assert.Equal("GachaController", GameKit.LocateService.Instance.CurrentControllerName);
			Run("tap Title/L4/CallAnimationPanel/TextAreaPanel/Anchor/SkipButton", "wait 5");

			Assert.Equal("MyPageController", GameKit.LocateService.Instance.CurrentControllerName);
			Assert.Equal(before + 1, UnitCount);
			var name = Label("Title/L2/UnitDetail/DetailTopAnchors/DetailTopTween/CharacterName/CharacterName");
			Assert.Contains(name, new[] { "剣士レオン", "弓使いミナ", "盾騎士ガルド", "魔導士ルカ" });
			Assert.Contains(UserService.Instance.UnitMap.Values, u => u.Master.Name == name);
		}

		[Fact]
		public void TicketCallSpendsATicketOfItsGacha()
		{
			const string Ticket = "Title/L2/GachaTicketPanel/GachaTicket/";
			OpenGachaTop();
			var before = UnitCount;

			Run("tap " + Tab + "2", "wait 2", "tap " + Category + "2/centerButton/button", "wait 3");
			Assert.Equal("× 1", Label(Ticket + "Scroll View/Grid/1/Item/Number"));
			Assert.Equal("× 2", Label(Ticket + "Scroll View/Grid/2/Item/Number"));
			Assert.Equal("チケット1枚でコールする", Label(Ticket + "Button"));

			Run("tap " + Ticket + "Button", "wait 1");
			Assert.Equal("プレミアムチケットを1枚使用してプレミアムコールを行いますか？", Label("Popup/Window/Message"));
			Run("tap Popup/Window/OKButton", "wait 1", "tap Title/L4/CallAnimationPanel/TextAreaPanel/Anchor/SkipButton", "wait 5");

			Assert.Equal(before + 1, UnitCount);
			Assert.Equal(1, UserService.Instance.ItemMap[Item.GetSeqId(ItemType.GachaTicket, 2)].Count);
			var name = Label("Title/L2/UnitDetail/DetailTopAnchors/DetailTopTween/CharacterName/CharacterName");
			Assert.Contains(name, new[] { "魔導士ルカ", "槍兵ジン", "聖女セシリア", "竜騎士アルマ" });
		}

		[Fact]
		public void TooFewStonesForTheTenCallOffersTheShop()
		{
			OpenGachaTop();
			var before = UnitCount;

			Run("tap " + Tab + "3", "wait 2", "tap " + Category + "3/rightButton/button", "wait 1");
			Assert.Equal("限定10連コールで\n500ルナストーンを消費して\nコールしますか？", Label("Popup/Window/Message"));
			Run("tap Popup/Window/OKButton", "wait 2");

			Assert.Equal("ルナストーンが足りません。\nショップへ行きますか？", Label("Title/L5/SelectPopup/PopUp/Text/ConfirmationText"));
			Assert.Equal(before, UnitCount);
			Assert.Equal(50, UserService.Instance.Player.Wallet.Count);
		}
	}
}
