using System.Linq;
using UnityEngine;
using Xunit;
using Program = Player.Program;
using static Game.Tests.Ui;

namespace Game.Tests
{
	/// <summary>Regalias (equipment), reached from the my page's unit menu as a player would.</summary>
	[Collection("Game")]
	public class RegaliaTests
	{
		readonly GameFixture game;

		public RegaliaTests(GameFixture game)
		{
			this.game = game;
		}

		void OpenRegaliaList()
		{
			game.StartNewPlayer();
			Run("send Title/Game OnUnitTap", "wait 3", "send Title/L2/UnitCategory OnRegaliaClick", "wait 3");
		}

		static UserService User
		{
			get { return UserService.Instance; }
		}

		// The shown row of a regalia in the list's current tab.
		static void TapRow(string list, string regaliaId)
		{
			Program.Find("Title/L2/RegaliaListPanel/" + list + "/grid").GetComponentsInChildren<RegaliaListRow>()
				.First(r => r.target.Id == regaliaId).SendMessage("OnClick");
			Run("wait 2");
		}

		static void Tap(string path)
		{
			Program.Find(path).SendMessage("OnClick");
			Run("wait 1");
		}

		static string[] Rows(string list)
		{
			return Program.Find("Title/L2/RegaliaListPanel/" + list + "/grid").GetComponentsInChildren<RegaliaListRow>().Select(r => r.target.Id).ToArray();
		}

		[Fact]
		public void ListSortsAndFiltersAndTheSortIsKept()
		{
			const string popup = "Title/L5/RegaliaSortPopup/PopUp/";
			OpenRegaliaList();
			Assert.Equal("レガリア一覧", Label("Title/L3/SubHeaderPanel/SubHeader/Label"));
			Assert.Equal(new[] { "r1", "r2", "r3", "r4" }, Rows("equipmentList").OrderBy(id => id));

			Tap("Title/L3/SubHeaderPanel/SubHeader/SortButton");
			Tap(popup + "SortSettingView/SortBy/Level");
			Tap(popup + "SortSettingView/SortOrder/DESC");
			Tap(popup + "PopUpTab/FilterTab");
			Tap(popup + "FilterSettingView/Scroll View/FilterDetail/FilterByRare/3");
			Tap(popup + "OKButton");
			Assert.Equal("レベル", Label("Title/L3/SubHeaderPanel/SubHeader/SortButton/Label"));
			Assert.Equal(new[] { "r4" }, Rows("equipmentList"));

			Tap("Title/L3/SubHeaderPanel/SubHeader/SortButton");
			Tap(popup + "PopUpTab/FilterTab");
			Tap(popup + "FilterSettingView/ClearAllButton");
			Tap(popup + "OKButton");
			game.Relaunch(true);
			Run("wait 3", "send Title/UI/TitleManager OnStartTap", "wait 5", "send Title/Game OnUnitTap", "wait 3",
				"send Title/L2/UnitCategory OnRegaliaClick", "wait 3");
			Assert.Equal("レベル", Label("Title/L3/SubHeaderPanel/SubHeader/SortButton/Label"));
			Assert.Equal(4, Rows("equipmentList").Length);
		}

		[Fact]
		public void CompositeSpendsTheMaterialsAndRaisesTheLevel()
		{
			const string page = "Title/L2/RegaliaCompositePanel/";
			const string footer = "Title/L3/FunctionFooter/Tween/Composition/";
			OpenRegaliaList();
			Tap("Title/L2/RegaliaListPanel/Tween/Tab/1");
			TapRow("compositeList", "r2");
			Program.Find(page + "regaliaList/grid").GetComponentsInChildren<RegaliaListRow>().First(r => r.target.Id == "r1").SendMessage("OnClick");
			var stones = Program.Find(page + "materialList/grid").GetComponentInChildren<ItemCountIncrementRow>();
			for (var i = 0; i < 3; i++) {
				stones.transform.Find("plusButton").SendMessage("OnClick");
			}
			Run("wait 1");
			Assert.Equal("800", Label(footer + "Amount/Number"));
			Assert.Equal("225", Label(footer + "Exp/Number"));

			Run("tap " + footer + "OK", "tap Popup/Window/OKButton", "wait 5");
			Assert.Equal(3, User.RegaliaMap["r2"].Level);
			Assert.False(User.RegaliaMap.ContainsKey("r1"));
			Assert.Equal(200, User.Player.Coin);
			Assert.Equal("2", stones.transform.Find("numberLabel").GetComponent<UILabel>().text);

			Program.Find(page + "regaliaList/grid").GetComponentsInChildren<RegaliaListRow>().First(r => r.target.Id == "r3").SendMessage("OnClick");
			stones.transform.Find("plusButton").SendMessage("OnClick");
			Run("wait 1", "tap " + footer + "OK");
			Assert.Equal("ゼルが足りません", Label("Popup/Window/Message"));
		}

		// A unit of the shown unit list (a tap on its item).
		static void TapUnit(string unitId)
		{
			var pages = Program.Find("Title/L2").GetComponentsInChildren<UnitListPage>();
			pages[pages.Length - 1].GetComponentsInChildren<UnitListItem>().First(i => i.unit.Id == unitId).SendMessage("OnClick");
			Run("wait 2");
		}

		[Fact]
		public void EquipAndSlotUnlockShowOnTheUnitDetail()
		{
			const string slots = "Title/L2/UnitDetail/DetailBottomAnchors/DetailBottomTween/Regalia/";
			OpenRegaliaList();
			TapRow("equipmentList", "r3");
			TapUnit("u4");
			Assert.Equal("見習い騎士ルカに装備させますか？", Label("Popup/Window/Message"));
			Run("tap Popup/Window/OKButton", "wait 2");
			Assert.Equal("u4", User.RegaliaMap["r3"].BelongingId);
			Assert.Equal("レガリア一覧", Label("Title/L3/SubHeaderPanel/SubHeader/Label"));

			Run("send Title/Game OnUnitTap", "wait 3", "send Title/L2/UnitCategory OnUnitListClick", "wait 3");
			TapUnit("u4");
			Assert.Equal("[FFFFFF][ノーマル][-] 騎士の盾 Lv.1", Label(slots + "Regalia1/titleLabel"));
			Tap(slots + "Regalia1");
			Assert.Equal("入手", Label("Title/L3/SubHeaderPanel/SubHeader/SortButton/Label"));
			Program.Find("Title/L2/RegaliaBasicListPanel").GetComponentsInChildren<RegaliaListRow>().First(r => r.target.Id == "r1").SendMessage("OnClick");
			Run("wait 3");
			Assert.Equal("[FFFFFF][ノーマル][-] 騎士の剣 Lv.1", Label(slots + "Regalia1/titleLabel"));
			Assert.Equal("u4", User.RegaliaMap["r1"].BelongingId);
			Assert.Null(User.RegaliaMap["r3"].BelongingId);

			Run("send Title/Game OnBackTap", "wait 2");
			TapUnit("u6");
			Tap(slots + "Regalia1");
			Assert.Equal("解放の証（★★★）を1個所持しています\n1個使用して見習い騎士ルカの装備枠を解放させますか？", Label("Popup/Window/Message"));
			Run("tap Popup/Window/OKButton", "wait 2");
			Assert.Equal("見習い騎士ルカの装備枠が解放されました", Label("Popup/Window/Message"));
			Assert.Equal(1, User.UnitMap["u6"].MaxRegaliaCount);

			Run("tap Popup/Window/OKButton", "wait 1");
			Assert.Equal("未装備", Label(slots + "Regalia1/titleLabel"));
			Tap(slots + "Regalia2");
			Assert.Equal("解放の証（★★★）を\n所持していません", Label("Popup/Window/Message"));
			Assert.Equal(1, User.UnitMap["u6"].MaxRegaliaCount);
		}

		[Fact]
		public void ServerRefusesFavouriteOrWornRegaliasAsMaterialsOrForSale()
		{
			game.Relaunch(false);
			Run("tap Popup/Window/CancelButton", "wait 5");
			var equip = new API.RegaliaEquipRequest { UnitId = "u4" };
			equip.RegaliaIds.Add("r3");
			API.Requester.StartWith(equip);
			Run("wait 2");

			var composite = new API.RegaliaCompositeRequest { RegaliaId = "r2" };
			composite.MaterialRegaliaIds.Add("r3");
			API.Requester.StartWith(composite);
			Run("wait 2");
			Assert.Equal("装備中やお気に入りのレガリアは素材にできません。", Label("Popup/Window/Message"));
			Run("tap Popup/Window/OKButton", "wait 1");

			var sell = new API.RegaliaSellRequest();
			sell.RegaliaIds.Add("r4");
			API.Requester.StartWith(sell);
			Run("wait 2");
			Assert.Equal("装備中やお気に入りのレガリアは売却できません。", Label("Popup/Window/Message"));
		}
	}
}
