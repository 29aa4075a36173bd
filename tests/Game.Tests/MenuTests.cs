using System.Linq;
using UnityEngine;
using Xunit;
using Program = Player.Program;
using static Game.Tests.Ui;

namespace Game.Tests
{
	/// <summary>The other menu from the my page's footer: profile, titles, configuration, password, realm, items, trades, album, stamps.</summary>
	[Collection("Game")]
	public class MenuTests
	{
		const string Menu = "Title/L2/OtherMenu";
		const string Info = "Title/L2/PlayerInformationPanel/PlayerInformation/";
		const string NamePopup = "Title/L5/PlayerNameEditPopup/PopUp/";

		readonly GameFixture game;

		public MenuTests(GameFixture game)
		{
			this.game = game;
		}

		// A tap on a child whose path has a space (the Player's commands split at spaces).
		static void Tap(string root, string path)
		{
			Program.Find(root).transform.Find(path).SendMessage("OnClick");
		}

		// A new player on the other menu, then the route sent as its button would.
		void OpenMenu(string route)
		{
			game.StartNewPlayer();
			Run("send Title/Game OnMenuTap", "wait 2");
			if (route != null) {
				Run("send " + Menu + " " + route, "wait 3");
			}
		}

		[Fact]
		public void MenuRoutesOpenTheirPagesAndComeBack()
		{
			OpenMenu(null);
			Assert.Equal("メニュー", Label("Title/L3/SubHeaderPanel/SubHeader/Label"));
			foreach (var route in new[] { "OnFriendMenuTap FriendMenu", "OnRegaliaListTap RegaliaListPanel", "OnShopTap ShopCategoryPanel",
				"OnItemListTap ItemListCategoryPanel", "OnOptionTap Option" }) {
				var words = route.Split(' ');
				Run("send " + Menu + " " + words[0], "wait 3");
				Assert.True(Program.Find("Title/L2/" + words[1]).activeInHierarchy, words[1]);
				Run("send Title/Game OnBackTap", "wait 3");
				Assert.True(Program.Find(Menu).activeInHierarchy, "back from " + words[1]);
			}
			// Back before the menu's slide-out (0.25 s) ends: sent directly, as the Player's send waits 0.5 s after.
			Program.Find(Menu).SendMessage("OnOptionTap");
			Run("wait 0.1", "send Title/Game OnBackTap", "wait 3");
			Assert.True(Program.Find(Menu).activeInHierarchy, "back before the menu's slide-out ends");

			Run("send " + Menu + " OnRuleTap");
			Assert.Equal("利用規約", Label("Title/UI/TermsOfServicePopup/Window/Title"));
			Run("send " + Menu + " OnInquiryTap");
			Assert.Equal("お問い合わせ", Label("Title/UI/InquiryPopup/Window/Title"));
			Run("send " + Menu + " OnAchievementTap", "tap Popup/Window/OKButton");
			Assert.Equal("ログインに失敗しました", Label("Popup/Window/Message"));
		}

		[Fact]
		public void ProfileRenamesTheMessageAndTheTitle()
		{
			OpenMenu("OnPlayerInformationTap");
			Assert.Equal("ゲスト", Label(Info + "RightCategory/UserDetail/Name/Button/Text/Label"));

			Run("tap " + Info + "RightCategory/UserDetail/Name/Button/Text", "wait 1",
				"send " + NamePopup + "GuildName/Text set_value 騎士アルト", "tap " + NamePopup + "OK", "tap Popup/Window/OKButton", "wait 2",
				"tap " + Info + "BottomCategory/Comment/Button/Text", "wait 1",
				"send Title/L5/PlayerMessageEditPopup/PopUp/GuildMemo/Text set_value よろしく！", "tap Title/L5/PlayerMessageEditPopup/PopUp/OK", "wait 2",
				"tap " + Info + "RightCategory/UserDetail/Degree/Button", "wait 2",
				"tap Title/L5/PlayerTitleListPopup/grid/2/2", "send Title/L5/PlayerTitleListPopup OnClickOk", "wait 2");
			Assert.Equal("騎士アルト", Label(Info + "RightCategory/UserDetail/Name/Button/Text/Label"));
			Assert.Equal("よろしく！", Label(Info + "BottomCategory/Comment/Button/Text/Label"));
			Assert.Equal("王国の守り手", Label(Info + "RightCategory/UserDetail/Degree/Button/BG/Text"));

			Run("send Title/Game OnHomeTap", "wait 3");
			Assert.Equal("騎士アルト", Label("Title/Game/headerObject/Name"));
		}

		[Fact]
		public void NameChecksItsInputAndWaitsBeforeTheNextChange()
		{
			OpenMenu("OnPlayerInformationTap");
			Run("tap " + Info + "RightCategory/UserDetail/Name/Button/Text", "wait 1", "tap " + NamePopup + "OK");
			Assert.Equal("プレイヤー名が変更されていません", Label("Popup/Window/Message"));
			Run("tap Popup/Window/OKButton");
			Program.Find(NamePopup + "GuildName/Text").GetComponent<UIInput>().value = string.Empty;
			Run("tap " + NamePopup + "OK");
			Assert.Equal("プレイヤー名を入力してください", Label("Popup/Window/Message"));

			Run("tap Popup/Window/OKButton", "send " + NamePopup + "GuildName/Text set_value アルト", "tap " + NamePopup + "OK",
				"tap Popup/Window/OKButton", "wait 2", "tap " + Info + "RightCategory/UserDetail/Name/Button/Text", "wait 1");
			Assert.False(Program.Find(NamePopup + "OK").GetComponent<UIButton>().isEnabled);
		}
	
		[Fact]
		public void ConfigurationSavesVoiceAndBgmOnLeavingAndKeepsThemAcrossStarts()
		{
			const string Sound = "Tween/Scroll View/Grid/CategorySound/Grid/";
			OpenMenu("OnOptionTap");
			Tap("Title/L2/Option", Sound + "VoiceSelect/Button");
			Run("tap Title/L5/popupPrefab/Tween/ScrollView/Grid/001", "tap Title/L5/popupPrefab/Tween/OkButton");
			Tap("Title/L2/Option", Sound + "BgmSelect/Button");
			Run("tap Title/L5/popupPrefab/Tween/ScrollView/Grid/001", "tap Title/L5/popupPrefab/Tween/OkButton");
			Tap("Title/L2/Option", Sound + "BattleBgmSelect/Button");
			Run("tap Title/L5/popupPrefab/Tween/ScrollView/Grid/000", "tap Title/L5/popupPrefab/Tween/CancelButton");
			Assert.Equal("弓使いミナ", Label("Title/L2/Option/" + Sound + "VoiceSelect/Button/label"));
			Run("send Title/Game OnHomeTap", "wait 3");

			game.Relaunch(true);
			Run("wait 5", "send Title/UI/TitleManager OnStartTap", "wait 5", "send Title/Game OnMenuTap", "wait 2", "send " + Menu + " OnOptionTap", "wait 3");
			Assert.Equal("弓使いミナ", Label("Title/L2/Option/" + Sound + "VoiceSelect/Button/label"));
			Assert.Equal("森の調べ", Label("Title/L2/Option/" + Sound + "BgmSelect/Button/label"));
			Assert.Equal("戦いの歌", Label("Title/L2/Option/" + Sound + "BattleBgmSelect/Button/label"));
			Assert.Equal("bgm_mypage_002", UserService.Instance.Player.Configuration.HomeBgmAssetName);
		}
	
		[Fact]
		public void PasswordIsCheckedThenSetAndTheTakeOverUsesIt()
		{
			const string Setting = "Title/L2/ModelChangeSettingPanel/ModelChangeSetting/Setting/";
			OpenMenu("OnPasswordSettingTap");
			var code = Label(Setting + "Code/Number");
			Run("send " + Setting + "Password1/Password/Text set_value abc", "send " + Setting + "Password2/Password/Text set_value abc",
				"send Title/L2/ModelChangeSettingPanel OnSettingPassword");
			Assert.Equal("パスワードは少なくとも1つの数字を含む必要があります", Label("Popup/Window/Message"));
			Run("tap Popup/Window/OKButton", "send " + Setting + "Password1/Password/Text set_value abc123",
				"send " + Setting + "Password2/Password/Text set_value abc124", "send Title/L2/ModelChangeSettingPanel OnSettingPassword");
			Assert.Equal("入力したパスワードが一致していません", Label("Popup/Window/Message"));
			Run("tap Popup/Window/OKButton", "send " + Setting + "Password2/Password/Text set_value abc123",
				"send Title/L2/ModelChangeSettingPanel OnSettingPassword", "wait 2");
			Assert.Equal("パスワードを設定しました", Label("Popup/Window/Message"));
			Run("tap Popup/Window/OKButton", "wait 2");
			Assert.True(Program.Find(Menu).activeInHierarchy);

			game.Relaunch(false);
			Run("tap Popup/Window/CancelButton", "wait 5");
			TakeOver(code, "abc123");
			Assert.Equal("引き継ぎ成功", Label("Popup/Window/Title"));
			Run("tap Popup/Window/OKButton", "wait 5", "send Title/UI/TitleManager OnStartTap", "wait 5");
			Assert.Equal(code, Account.Instance.MigrationCode);
		}
	
		[Fact]
		public void RealmChangesOnceThenWaits()
		{
			const string Realm = "Title/L2/RealmSelectPanel/RealmSelect/";
			OpenMenu("OnChangeRealmTap");
			Assert.Equal("現在、所属しています", Label(Realm + "Information"));
			Run("send Title/L2/RealmSelectPanel OnArrowClick " + Realm + "listArrow/arrowR");
			Assert.Equal("スペアレルムに所属を移しますか？", Label(Realm + "Information"));
			Run("send Title/L2/RealmSelectPanel OnExecuteButtonClick");
			Assert.Equal("スペアレルムに変更します。よろしいですか？", Label("Popup/Window/Message"));
			Run("tap Popup/Window/OKButton", "wait 3");
			Assert.Equal(2, UserService.Instance.Player.RealmId);
			Assert.True(Program.Find(Menu).activeInHierarchy);

			Run("send " + Menu + " OnChangeRealmTap", "wait 3", "send Title/L2/RealmSelectPanel OnArrowClick " + Realm + "listArrow/arrowR",
				"send Title/L2/RealmSelectPanel OnExecuteButtonClick", "tap Popup/Window/OKButton", "wait 3");
			Assert.Equal("レルムはしばらく変更できません。", Label("Popup/Window/Message"));
			Assert.Equal(2, UserService.Instance.Player.RealmId);
		}
	
		[Fact]
		public void ItemUseRecoversApAndTheCountDrops()
		{
			OpenMenu("OnItemListTap");
			Run("tap Title/L2/ItemListCategoryPanel/ItemListCategory/Item", "wait 3", "tap Title/L2/ItemListPanel/ItemList/Tab/5", "wait 1");
			var grid = Program.Find("Title/L2/ItemListPanel/ItemList/List/5").transform.Find("Scroll View/grid");
			var items = grid.childCount;
			var small = grid.Cast<Transform>().Single(t => t.Find("TitleLabel").GetComponent<UILabel>().text == "AP回復薬(小)");

			small.Find("ButtonON/Button").SendMessage("OnClick");
			Run("wait 2");
			Assert.Equal("APを回復しました。\n\n20 → 30", Label("Popup/Window/Message"));
			Assert.Equal("所持数ｘ1", small.Find("DateLabel").GetComponent<UILabel>().text);
			Run("tap Popup/Window/OKButton");
			small.Find("ButtonON/Button").SendMessage("OnClick");
			Run("wait 2", "tap Popup/Window/OKButton");
			Assert.Equal(items - 1, grid.childCount);
			Assert.Equal(40, UserService.Instance.Player.Stamina);

			var large = grid.Cast<Transform>().Single(t => t.Find("TitleLabel").GetComponent<UILabel>().text == "AP回復薬(大)");
			large.Find("ButtonON/Button").SendMessage("OnClick");
			Run("wait 2");
			Assert.Equal("これ以上APを回復できません。", Label("Popup/Window/Message"));
			Assert.Equal("所持数ｘ1", large.Find("DateLabel").GetComponent<UILabel>().text);
		}
	
		[Fact]
		public void ARegaliaMaterialsUseButtonOpensTheRegaliaCompositeList()
		{
			OpenMenu("OnItemListTap");
			Run("tap Title/L2/ItemListCategoryPanel/ItemListCategory/Item", "wait 3", "tap Title/L2/ItemListPanel/ItemList/Tab/1", "wait 1");
			var grid = Program.Find("Title/L2/ItemListPanel/ItemList/List/1").transform.Find("Scroll View/grid");
			var stone = grid.Cast<Transform>().Single(t => t.Find("TitleLabel").GetComponent<UILabel>().text == "強化石");
			stone.Find("ButtonON/Button").SendMessage("OnClick");
			Run("wait 3");
			Assert.True(Active("Title/L2/RegaliaListPanel/compositeList"));
			Run("send Title/Game OnBackTap", "wait 3");
			Assert.True(Active("Title/L2/ItemListPanel"));
		}
	
		[Fact]
		public void TradeSpendsMedalsForLimitedAndUnlimitedGoods()
		{
			const string Popup = "Title/L5/ItemTradePopup/";
			OpenMenu("OnItemTradeTap");
			var tween = Program.Find("Title/L2/NewMedalPanel/MedalCategory/Tween").transform;
			var grid = tween.Find("Category/2/Scroll View/Grid");
			Assert.Equal("\nあと2回交換可能", grid.GetChild(1).Find("LimitedText").GetComponent<UILabel>().text);

			grid.GetChild(1).Find("Primary").SendMessage("OnClick");
			Run("tap " + Popup + "plusButton", "tap " + Popup + "plusButton");
			Assert.Equal("2", Label(Popup + "countLabel"));
			Assert.Equal("20枚", Label(Popup + "totalCostLabel"));
			Run("tap " + Popup + "okButton");
			Assert.Equal("AP回復薬(小)(2個)を\nレルムメダル20枚で\n交換しますか？", Label("Popup/Window/Message"));
			Run("tap Popup/Window/OKButton", "wait 2");
			Assert.Equal("AP回復薬(小)×2を受け取りました。", Label("Popup/Window/Message"));
			Run("tap Popup/Window/OKButton", "wait 1");
			Assert.Equal("40", Label("Title/L2/NewMedalPanel/MedalCategory/Tween/Medal1/Number"));
			Assert.Equal(4, UserService.Instance.GetItemCount(ItemType.PlayerItem, 1));
			Assert.Equal(1, grid.childCount);

			var books = UserService.Instance.GetItemCount(ItemType.UnitCompositeMaterial, 1);
			grid.GetChild(0).Find("Primary").SendMessage("OnClick");
			for (int i = 0; i < 9; i++) {
				Run("tap " + Popup + "plusButton");
			}
			Assert.Equal("8", Label(Popup + "countLabel"));
			Assert.False(Program.Find(Popup + "plusButton").GetComponent<UIButton>().isEnabled);
			Run("tap " + Popup + "okButton", "tap Popup/Window/OKButton", "wait 2", "tap Popup/Window/OKButton", "wait 1");
			Assert.Equal("0", Label("Title/L2/NewMedalPanel/MedalCategory/Tween/Medal1/Number"));
			Assert.Equal(books + 8, UserService.Instance.GetItemCount(ItemType.UnitCompositeMaterial, 1));
			Assert.False(grid.GetChild(0).Find("Primary").GetComponent<UIButton>().isEnabled);
		}
	
		[Fact]
		public void TradeGivesAUnitWithoutALimitForMedals()
		{
			var trade = game.Server.State.Seed.ItemTrades.Single(t => t.Id == 1);
			trade.TradeLimitCount = -1;
			try {
				OpenMenu("OnItemTradeTap");
				var unit = Program.Find("Title/L2/NewMedalPanel/MedalCategory/Tween").transform.Find("Category/1/Scroll View/Grid").GetChild(0);
				Assert.Equal("聖女セシリア", unit.Find("Name").GetComponent<UILabel>().text);
				var button = unit.Find("Button/Primary");
				Assert.True(button.GetComponent<UIButton>().isEnabled);

				button.SendMessage("OnClick");
				Run("tap Title/L5/ItemTradePopup/okButton");
				Assert.Equal("聖女セシリアを\nレルムメダル50枚で\n交換しますか？", Label("Popup/Window/Message"));
				Run("tap Popup/Window/OKButton", "wait 2");
				Assert.Equal("聖女セシリア×1を受け取りました。", Label("Popup/Window/Message"));
				Run("tap Popup/Window/OKButton", "wait 1");
				Assert.Equal("10", Label("Title/L2/NewMedalPanel/MedalCategory/Tween/Medal1/Number"));
				Assert.Contains(game.Server.State.FindPlayer(UserService.Instance.Player.Id).Units, u => u.MasterId == 1004);
			} finally {
				trade.TradeLimitCount = 1;
			}
		}
	
		[Fact]
		public void AlbumListsWhatThePlayerHasAndOpensTheDetail()
		{
			const string Album = "Title/L2/PictureBookUnit";
			OpenMenu(null);
			Run("send " + Menu + " OnAlbumTap " + Menu + "/list/PictorialBook", "wait 3", "send " + Album + " OnUnitAlbumClick", "wait 3");
			var grid = Program.Find(Album).transform.Find("Tween/Animation/Page1/Scroll View/Grid");
			Assert.Equal(game.Server.State.Seed.UnitMasters.Count, grid.childCount);
			Assert.True(grid.Find("1001").GetComponent<UIButton>().isEnabled);
			Assert.False(grid.Find("1004").GetComponent<UIButton>().isEnabled);
			Assert.Equal("No." + (game.Server.State.Seed.UnitMasters.Count(m => m.Id < 1004) + 1).ToString("D3"), grid.Find("1004/Number").GetComponent<UILabel>().text);
			grid.Find("1001").SendMessage("OnClick");
			Run("wait 3");
			Assert.Equal("剣士レオン", Label("Title/L2/UnitDetail/DetailTopAnchors/DetailTopTween/CharacterName/CharacterName"));

			// The monster album after the unit album: its own title, list and detail.
			Run("send Title/Game OnBackTap", "wait 3", "send Title/Game OnBackTap", "wait 3", "send " + Album + " OnMonsterAlbumClick", "wait 3");
			Assert.Equal("モンスター図鑑", Label("Title/L3/SubHeaderPanel/SubHeader/Label"));
			Assert.False(grid.Find("2002").GetComponent<UIButton>().isEnabled);
			grid.Find("2001").SendMessage("OnClick");
			Run("wait 3");
			Assert.Equal("スライム", Label("Title/L2/EnemyDetail/Tween/Detail/Name"));
			Assert.Equal("No.001", Label("Title/L2/EnemyDetail/Tween/Detail/Number"));
		}
	
		[Fact]
		public void FavoriteStampsAreSavedAndTheSettingIsReported()
		{
			const string Bottom = "Title/L2/StampSetting/BottomTween/Bottom/";
			OpenMenu("OnStampSettingTap");
			Run("tap " + Bottom + "OKButton/Button", "wait 2");
			Assert.Equal("保存しました", Label("Popup/Window/Message"));
			Assert.True(PrefsUtil.Instance.GetFavoriteStampSettingMissionFlag());

			Run("tap Popup/Window/OKButton", "tap " + Bottom + "ResetButton/Button");
			Assert.Equal("初期化します。\nよろしいですか？", Label("Popup/Window/Message"));
			Run("tap Popup/Window/OKButton", "tap " + Bottom + "BackButton/BackButton", "wait 3");
			Assert.True(Program.Find(Menu).activeInHierarchy);
		}
	}
}
