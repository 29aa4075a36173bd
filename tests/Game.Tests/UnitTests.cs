using System.Linq;
using UniRx;
using UnityEngine;
using Xunit;
using Program = Player.Program;
using static Game.Tests.Ui;

namespace Game.Tests
{
	/// <summary>The unit screens, reached from the my page's unit footer as a player would.</summary>
	[Collection("Game")]
	public class UnitTests
	{
		const string List = "Title/L2/UnitList";

		readonly GameFixture game;

		public UnitTests(GameFixture game)
		{
			this.game = game;
		}

		static UserService User
		{
			get { return UserService.Instance; }
		}

		// A new player on the unit menu, then the menu's entry (OnUnitListClick, OnSellClick ...).
		void OpenUnitMenu(string entry)
		{
			game.StartNewPlayer();
			Run("send Title/Game OnUnitTap", "wait 3", "send Title/L2/UnitCategory " + entry, "wait 3");
		}

		// The shown list's items in the order shown.
		static UnitListItem[] Items()
		{
			var pages = Program.Find("Title/L2").GetComponentsInChildren<UnitListPage>();
			return pages[pages.Length - 1].transform.Find("grid").GetComponent<UISimpleGrid>().GetChildList()
				.Select(t => t.GetComponents<UnitListItem>().FirstOrDefault()).Where(i => i != null).ToArray();
		}

		static void Tap(string unitId)
		{
			Items().First(i => i.unit.Id == unitId).SendMessage("OnClick");
			Run("wait 1");
		}

		[Fact]
		public void UnitListShowsTheUnitsAndOpensTheDetail()
		{
			OpenUnitMenu("OnUnitListClick");
			Assert.Equal("ユニット一覧", Label("Title/L3/SubHeaderPanel/SubHeader/Label"));
			Assert.Equal("6/100", Label(List + "/countLabel"));
			Assert.Equal(new[] { "u1", "u2", "u3", "u4", "u5", "u6" }, Items().Select(i => i.unit.Id).OrderBy(id => id));
			Assert.True(Items().First(i => i.unit.Id == "u4").transform.Find("newBadge").gameObject.activeSelf);

			Tap("u4");
			Assert.False(User.UnitMap["u4"].DisplayNewBadge);
			const string name = "Title/L2/UnitDetail/DetailTopAnchors/DetailTopTween/CharacterName/CharacterName";
			Assert.Equal("見習い騎士ルカ", Label(name));
			Assert.Equal("騎士の心得", Label("Title/L2/UnitDetail/DetailBottomAnchors/DetailBottomTween/FooterStatus/Content/SkillDetail/LeaderSkill/SkillLabel/SkillName"));
			Assert.Equal("騎士を目指して修行中の少女。まだ剣の扱いはぎこちない。",
				Label("Title/L2/UnitDetail/DetailBottomAnchors/DetailBottomTween/FooterStatus/Content/ProfileDetail/Scroll View/Grid/Label").Replace("\n", ""));
		}

		[Fact]
		public void SellingUnitsPaysTheirPriceAndUnitsInUseCannotBeChosen()
		{
			OpenUnitMenu("OnSellClick");
			const string footer = "Title/L3/FunctionFooter/Sell";
			Tap("u1");
			Tap("u2");
			Assert.Equal("0 / 10", Label(footer + "/Pick/Number"));
			Tap("u5");
			Tap("u6");
			Assert.Equal("2 / 10", Label(footer + "/Pick/Number"));
			Assert.Equal("1,300", Label(footer + "/Amount/Number"));

			Run("tap " + footer + "/OK");
			Assert.Contains("1,300ゼルとメダル2枚", Label("Popup/Window/Message"));
			Assert.Contains("★3以上のユニットが含まれています。", Label("Popup/Window/Message"));
			Run("tap Popup/Window/OKButton", "wait 2");

			Assert.Equal(2300, User.Player.Coin);
			Assert.Equal(62, User.Player.MedalCount);
			Assert.Equal("4/100", Label(List + "/countLabel"));
			Assert.DoesNotContain(Items(), i => i.unit.Id == "u5" || i.unit.Id == "u6");
			Assert.Equal("0 / 10", Label(footer + "/Pick/Number"));
		}

		static void TapChild(Component parent, string path)
		{
			parent.transform.Find(path).SendMessage("OnClick");
			Run("wait 1");
		}

		[Fact]
		public void CompositionSpendsTheMaterialsAndRaisesLevelAndSkill()
		{
			OpenUnitMenu("OnCompositionClick");
			Tap("u4");
			const string page = "Title/L2/UnitComposition/UnitComposition/Tween";
			const string ok = "Title/L3/FunctionFooter/Tween/Composition/OK";
			var rows = Program.Find(page).GetComponentsInChildren<ItemCountIncrementRow>();
			Assert.Equal(new[] { "鍛錬の書", "上級鍛錬の書" }, rows.Select(r => r.Item.Name));
			TapChild(rows[1], "plusButton");
			TapChild(rows[1], "plusButton");
			Assert.Equal("Lv6", Label(page + "/Status/NextLevel"));

			Run("tap " + ok, "tap Popup/Window/OKButton", "wait 2");
			Assert.Equal("強化しました", Label("Popup/Window/Message"));
			Run("tap Popup/Window/OKButton");
			Assert.Equal(6, User.UnitMap["u4"].Level);
			Assert.Equal("Lv6", Label(page + "/Status/Level"));
			Assert.Equal(340, User.Player.Coin);
			rows = Program.Find(page).GetComponentsInChildren<ItemCountIncrementRow>();
			Assert.Equal(1, rows[1].Item.Count);

			TapChild(Program.Find(page).transform, "Tab/Skill");
			rows = Program.Find(page).GetComponentsInChildren<ItemCountIncrementRow>();
			Assert.Equal("技の書", rows[0].Item.Name);
			TapChild(rows[0], "plusButton");
			TapChild(rows[0], "plusButton");
			Run("tap " + ok, "tap Popup/Window/OKButton", "wait 2", "tap Popup/Window/OKButton");
			Assert.Equal(2, User.UnitMap["u4"].SkillLevel);
			TapChild(Program.Find(page).transform, "Tab/Level");
			rows = Program.Find(page).GetComponentsInChildren<ItemCountIncrementRow>();
			for (var i = 0; i < 10; i++) {
				TapChild(rows[0], "plusButton");
			}
			Run("tap " + ok);
			Assert.Equal("ゼルが足りません", Label("Popup/Window/Message"));
		}

		[Fact]
		public void EvolutionChecksTheMaterialsAndTurnsTheUnitIntoItsEvolvedForm()
		{
			OpenUnitMenu("OnEvolutionClick");
			Assert.Equal(new[] { "u4", "u6" }, Items().Select(i => i.unit.Id).OrderBy(id => id));
			Tap("u4");
			const string page = "Title/L2/UnitEvolutionPanel";
			const string footer = "Title/L3/FunctionFooter/Evolution";
			Assert.Equal("[8C8C8C]OK", Label(footer + "/OkButton/Label"));
			Run("send " + page + " OnArrowClick " + page + "/UnitEvolution/Tween/listArrow/arrowL", "wait 1");
			Assert.Equal("[46fda6]500", Label(footer + "/Cost/Number"));
			Assert.Equal("OK", Label(footer + "/OkButton/Label"));

			Run("tap " + footer + "/OkButton");
			Assert.Equal("[fa5541]見習い騎士ルカ(0覚醒)[-]を進化させます\nよろしいですか？", Label("Popup/Window/Message"));
			Run("tap Popup/Window/OKButton", "wait 5");
			Assert.Equal(1102, User.UnitMap["u4"].MasterId);
			Assert.Equal(500, User.Player.Coin);
			Assert.Equal(1, User.GetItemCount(ItemType.EvolutionMaterial, 1));
		}

		[Fact]
		public void PartyEditSwapsAMemberAndTheSavedPartyStays()
		{
			OpenUnitMenu("OnPartyEditClick");
			const string party = "Title/L2/PartyEdit/PartyPanel/Tween/EditPanel/Scroll View/Carousel/PartyEditItem(Clone)";
			Assert.Equal("パーティ1", Label(party + "/PartyNumber"));
			TapChild(Program.Find(party).transform, "Unit/1");
			Run("wait 2");
			Assert.Equal("ユニット選択", Label("Title/L3/SubHeaderPanel/SubHeader/Label"));
			Tap("u5");
			Run("wait 2");
			Assert.Equal("パーティ編成", Label("Title/L3/SubHeaderPanel/SubHeader/Label"));
			Assert.Equal("3", Label(party + "/Unit/1/Status/Lv"));

			Run("send Title/Game OnBackTap", "wait 3");
			Assert.Equal("u5", User.PrimaryParty.Units[1].Id);
			game.Relaunch(true);
			Run("wait 3", "send Title/UI/TitleManager OnStartTap", "wait 5");
			Assert.Equal(new[] { "u1", "u5", "u3" }, User.PrimaryParty.Units.Select(u => u.Id).Where(id => id != DummyUnit.ID));
		}

		[Fact]
		public void DressUpPutsOnTheChosenPartsAndSavesThem()
		{
			OpenUnitMenu("OnDressUpClick");
			Assert.False(Items().First(i => i.unit.Id == "u1").IsSelectable);
			Tap("u4");
			const string select = "Title/L2/ChangeOfClothesPanel/ChangeOfClothes/Select";
			foreach (var position in new[] { "1", "2" }) {
				var part = Program.Find(select + "/Item/" + position).GetComponentsInChildren<DressUpListItem>().First(i => !i.listItemModel.IsTakeOff);
				part.SendMessage("OnClick");
			}
			Run("wait 1");
			TapChild(Program.Find(select).transform, "Bottom/OKButton/Button");
			Assert.Equal("変更内容を保存しました", Label("Popup/Window/Message"));
			Run("tap Popup/Window/OKButton", "wait 2");

			var dressup = User.UnitMap["u4"].DressupMap;
			Assert.Equal(1, dressup[DressupPositionType.Head]);
			Assert.Equal(2, dressup[DressupPositionType.Face]);
			Assert.Equal(0, dressup[DressupPositionType.Neck]);
			Assert.Equal("着せ替え選択", Label("Title/L3/SubHeaderPanel/SubHeader/Label"));
		}

		[Fact]
		public void DetailSavesTheFavourite()
		{
			OpenUnitMenu("OnUnitListClick");
			Tap("u4");
			Run("send Title/L2/UnitDetail OnFavoriteClick");
			Assert.Equal("見習い騎士ルカを\nお気に入り登録しますか？", Label("Popup/Window/Message"));
			Run("tap Popup/Window/OKButton", "wait 1");

			game.Relaunch(true);
			Run("wait 3", "send Title/UI/TitleManager OnStartTap", "wait 5");
			Assert.True(User.UnitMap["u4"].IsFavorite);
		}

		[Fact]
		public void DetailPlaysTheUnitsStory()
		{
			const string story = "Title/L4/Story";
			const string button = "Title/L2/UnitDetail/DetailTopAnchors/DetailTopTween/StoryAnchors/Story";
			OpenUnitMenu("OnUnitListClick");
			Tap("u1");
			Assert.False(Active(button));
			Run("send Title/Game OnBackTap", "wait 2");
			Tap("u4");
			Assert.True(Active(button));
			Run("send Title/L2/UnitDetail OnStoryClick", "wait 3");
			Assert.Equal("今日も素振り千回だ！", Label(story + "/Window/Wood/Label"));
			Assert.Equal("ルカ", Label(story + "/Character/Center/Name/Label"));
			Run("tap " + story, "wait 2", "tap " + story, "wait 1");
			Assert.False(Active(story));
			Assert.Equal("見習い騎士ルカ", Label("Title/L2/UnitDetail/DetailTopAnchors/DetailTopTween/CharacterName/CharacterName"));
		}

		static UnitSortPopup OpenSortPopup()
		{
			Run("tap Title/L3/SubHeaderPanel/SubHeader/SortButton", "wait 1");
			return Program.Find("Title/L5/UnitSortPopup").GetComponent<UnitSortPopup>();
		}

		[Fact]
		public void SortAndFilterReorderTheListAndTheSortIsKept()
		{
			OpenUnitMenu("OnUnitListClick");
			var popup = OpenSortPopup();
			UnitSortPopup.SortSetting.SortBy = UnitSortBy.Level;
			UnitSortPopup.SortSetting.SortOrder = UnitSortOrder.DESC;
			UnitSortPopup.FilterSetting.SettingFilters.ChangeFlag(UnitFilter.Attribute, (int)UnitFilterByAttribute.Fire, true);
			popup.OnClickOk();
			Run("wait 1");
			Assert.Equal("レベル", Label("Title/L3/SubHeaderPanel/SubHeader/SortButton/Label"));
			Assert.Equal("u4", Items()[0].unit.Id);
			Assert.Equal(new[] { "u1", "u4", "u6" }, Items().Select(i => i.unit.Id).OrderBy(id => id));
			Assert.Equal("3/100", Label(List + "/countLabel"));

			popup = OpenSortPopup();
			popup.OnClickSelectAll(Program.Find("Title/L5/UnitSortPopup/PopUp/FilterSettingView/ClearAllButton"));
			popup.OnClickOk();
			game.Relaunch(true);
			Run("wait 3", "send Title/UI/TitleManager OnStartTap", "wait 5", "send Title/Game OnUnitTap", "wait 3",
				"send Title/L2/UnitCategory OnUnitListClick", "wait 3");
			Assert.Equal("レベル", Label("Title/L3/SubHeaderPanel/SubHeader/SortButton/Label"));
			Assert.Equal(new[] { "u4", "u5" }, Items().Take(2).Select(i => i.unit.Id));
			Assert.Equal("6/100", Label(List + "/countLabel"));
		}

		[Fact]
		public void ListModesSetTheLeaderTheHelperAndTheChatIcon()
		{
			OpenUnitMenu("OnUnitListClick");
			ChangeablePage.ChangeEditListPageByAction(UnitListPage.Action.LEADER_EDIT);
			Run("wait 2");
			Assert.False(Items().First(i => i.unit.Id == "u1").IsSelectable);
			Tap("u4");
			Assert.Equal("見習い騎士ルカを\nリーダーユニットに設定しますか？", Label("Popup/Window/Message"));
			Run("tap Popup/Window/OKButton", "wait 2");
			Assert.Equal("u4", User.Player.LeaderUnit.Id);

			ChangeablePage.ChangeEditListPageByAction(UnitListPage.Action.HELPER_EDIT);
			Run("wait 2");
			Assert.False(Items().First(i => i.unit.Id == "u2").IsSelectable);
			Tap("u5");
			Run("tap Popup/Window/OKButton", "wait 2");
			Assert.Equal("u5", User.Player.HelperUnit.Id);

			Page.GoToNextPage<UnitListPage>("Units/Prefabs", "UnitList").Subscribe(page => page.Prepare(UnitListPage.Action.CHAT, null));
			Run("wait 2");
			Tap("u3");
			Run("tap Popup/Window/OKButton", "wait 2");
			Assert.Equal(1003, User.Player.ChatUnitId);

			game.Relaunch(true);
			Run("wait 3", "send Title/UI/TitleManager OnStartTap", "wait 5");
			Assert.Equal("u4", User.Player.LeaderUnit.Id);
			Assert.Equal("u5", User.Player.HelperUnit.Id);
			Assert.Equal(1003, User.Player.ChatUnitId);
		}

		[Fact]
		public void AwakeningSpendsTheBookAndWithoutOneATapShowsTheUnit()
		{
			OpenUnitMenu("OnUnitListClick");
			var book = User.ItemList.OfType<UnitExceedLimitItem>().First();
			Page.GoToNextPage<UnitListPage>("Units/Prefabs", "UnitList").Subscribe(page => page.PrepareAwakeMode(book));
			Run("wait 2");
			Tap("u4");
			Assert.Equal("見習い騎士ルカを覚醒させますか？", Label("Popup/Window/Message"));
			Run("tap Popup/Window/OKButton", "wait 3");
			Assert.Equal(1, User.UnitMap["u4"].AwakeCount);
			Assert.Equal(0, User.GetItemCount(book));

			Tap("u6");
			Assert.False(Popup.Instance.IsOpen);
			Assert.Equal("見習い騎士ルカ", Label("Title/L2/UnitDetail/DetailTopAnchors/DetailTopTween/CharacterName/CharacterName"));
			Assert.Equal(0, User.UnitMap["u6"].AwakeCount);
		}

		// The message of the error popup that a refused request shows.
		static string ErrorOf(API.Request request)
		{
			API.Requester.StartWith(request);
			Run("wait 2");
			var message = Label("Popup/Window/Message");
			Run("tap Popup/Window/OKButton", "wait 1");
			return message;
		}

		[Fact]
		public void ServerRefusesUnitsInUseMissingMaterialsPartsAndEvolutions()
		{
			game.Relaunch(false);
			Run("tap Popup/Window/CancelButton", "wait 5");
			var sell = new API.SellUnitsRequest();
			sell.UnitIds.Add("u2");
			Assert.Equal("弓使いミナは売却できません。", ErrorOf(sell));

			var composite = new API.CompositeUnitRequest { CompositeTypeId = 1, UserUnitId = "u4" };
			composite.ItemInfos.Add(new System.Collections.Generic.Dictionary<string, object> { { "id", 2 }, { "count", 4 } });
			Assert.Equal("素材が足りません。", ErrorOf(composite));

			Assert.Equal("持っていないパーツは着せられません。", ErrorOf(new API.SaveDressupRequest { UserUnitId = "u4", HeadId = 9 }));
			Assert.Equal("このユニットは進化できません。", ErrorOf(new API.EvolutionUnitRequest { UnitId = "u1", EvolutionUnitId = 1102 }));
		}
	}
}
