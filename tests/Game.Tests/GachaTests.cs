using System.Linq;
using UnityEngine;
using Xunit;
using Program = Player.Program;
using static Game.Tests.Ui;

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

		void OpenMyPage(bool again = false)
		{
			game.Relaunch(again);
			Run(again ? "wait 5" : "tap Popup/Window/CancelButton", "wait 5", "send Title/UI/TitleManager OnStartTap", "wait 5");
		}

		void OpenGachaTop()
		{
			OpenMyPage();
			Run("send Title/Game OnGachaTap", "wait 5");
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
		public void LineupHeaderShowsTheRatesOnTheRarityIconsThePrefabHolds()
		{
			OpenGachaTop();
			var prefab = Resources.Load<GameObject>("Scout/Prefabs/CallDetailPanel").transform;
			prefab.GetComponent<CallDetailPage>().RarityIcons = Enumerable.Range(0, 4).Select(i => prefab.Find("Rates/" + i).GetComponent<UnitRarityIcon>()).ToList();

			Run("tap " + Category + "1/lineupButton", "wait 3");
			const string Rates = "Title/L2/CallDetailPanel/Rates/";
			Assert.Equal(new[] { "Rarity3", "Rarity4", "Rarity5" }, Enumerable.Range(0, 3).Select(i => Program.Find(Rates + i).GetComponent<UISprite>().spriteName));
			Assert.Equal(new[] { "70", "25", "5" }, Enumerable.Range(0, 3).Select(i => new string(Label(Rates + i + "/Label").TakeWhile(char.IsDigit).ToArray())));
			Assert.False(Active(Rates + "3"));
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
			Assert.Equal("チケット1枚でコールする", Program.Find(Ticket + "Button").GetComponentInChildren<UILabel>().text);

			Run("tap " + Ticket + "Button", "wait 1");
			Assert.Equal("プレミアムチケットを1枚使用してプレミアムコールを行いますか？", Label("Popup/Window/Message"));
			Run("tap Popup/Window/OKButton", "wait 1", "tap Title/L4/CallAnimationPanel/TextAreaPanel/Anchor/SkipButton", "wait 5");

			Assert.Equal(before + 1, UnitCount);
			Assert.Equal(1, UserService.Instance.ItemMap[Item.GetSeqId(ItemType.GachaTicket, 2)].Count);
			var name = Label("Title/L2/UnitDetail/DetailTopAnchors/DetailTopTween/CharacterName/CharacterName");
			Assert.Contains(name, new[] { "魔導士ルカ", "槍兵ジン", "聖女セシリア", "竜騎士アルマ" });
			// The detail is built to its end: the leader skill and the profile of the unit drawn.
			var master = UserService.Instance.UnitMap.Values.First(u => u.Master.Name == name).Master;
			const string Bottom = "Title/L2/UnitDetail/DetailBottomAnchors/DetailBottomTween/FooterStatus/Content/";
			Assert.Equal(master.LeaderSkillResponse.Name, Label(Bottom + "SkillDetail/LeaderSkill/SkillLabel/SkillName"));
			Assert.NotEmpty(Label(Bottom + "ProfileDetail/Scroll View/Grid/Label"));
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
			Assert.Equal(50, Stones);
			Run("tap Title/L5/SelectPopup/PopUp/Left", "wait 3");
			Assert.Equal("ルナストーン 5個", Program.Find(ShopGrid).transform.GetChild(1).Find("Name").GetComponent<UILabel>().text);
		}

		void OpenShopCategory(bool again = false)
		{
			OpenMyPage(again);
			Run("send Title/Game OnMenuTap", "wait 3", "send Title/L2/OtherMenu OnShopTap", "wait 3");
		}

		const string ShopGrid = "Title/L2/ShopPanel/Shop/Scroll View/Grid";

		static UIButton BuyButton(int index)
		{
			return Program.Find(ShopGrid).transform.GetChild(index).Find("OK").GetComponent<UIButton>();
		}

		static int Stones
		{
			get { return UserService.Instance.Player.Wallet.Count; }
		}

		[Fact]
		public void ShopAsksTheAgeKeepsTheMonthlyLimitAndTheStoreSellsNothingUnasked()
		{
			OpenShopCategory();
			Run("send Title/L2/ShopCategoryPanel OnLunaStoneClick", "wait 3");
			Assert.Equal("期間限定 ルナストーン 100個", Label(ShopGrid + "/ShopItem(Clone)/Name"));
			Assert.Equal("年齢確認", Label("Title/L5/ConfirmAgeLimitPopUp/PopUp/Title"));

			Run("tap Title/L5/ConfirmAgeLimitPopUp/PopUp/Under16Button", "wait 1");
			Assert.Equal("未成年購入確認", Label("Popup/Window/Title"));
			Run("tap Popup/Window/OKButton", "wait 1");
			Assert.True(BuyButton(2).isEnabled);
			Assert.False(BuyButton(3).isEnabled);

			Run("tap " + ShopGrid + "/ShopItem(Clone)/OK", "wait 2");
			Assert.Equal("購入はキャンセルされました。", Label("Popup/Window/Message"));
			Assert.Equal(50, Stones);
		}

		[Fact]
		public void PurchaseTheTestSetsIsValidatedAndGrantsTheStones()
		{
			OpenShopCategory();
			Run("send Title/L2/ShopCategoryPanel OnLunaStoneClick", "wait 3", "tap Title/L5/ConfirmAgeLimitPopUp/PopUp/Over20Button", "wait 1");
			Assert.True(BuyButton(3).isEnabled);

			AndroidJavaObject.PurchasableProductId = "jp.co.beltedor.lunastone.sale100";
			Run("tap " + ShopGrid + "/ShopItem(Clone)/OK", "wait 2");
			Assert.Equal("購入完了", Label("Popup/Window/Title"));
			Assert.Equal("ルナストーン 100 個を購入して、\n所持数が 150 個になりました。", Label("Popup/Window/Message"));
			Run("tap Popup/Window/OKButton", "wait 3");
			Assert.Equal(1000, Account.Instance.AmountOfMonth);
			Assert.Equal(100, UserService.Instance.Player.Wallet.PayCount);
		}

		[Fact]
		public void AReceiptKeptFromAFailedPurchaseIsGrantedOnceAtTheNextVisit()
		{
			OpenShopCategory();
			const string product = "jp.co.beltedor.lunastone.50";
			var util = Singleton<ConvertUtil>.Instance;
			var payload = util.EncodeHMACSHA256(Account.Instance.Secret + "&" + Account.Instance.HashedId, product);
			string receipt = null;
			AndroidJavaObject.PurchasableProductId = product;
			GameObject.Find("App").GetComponent<PurchasePlugin>().Purchase(product, payload).Done(r => receipt = util.EncodeUrlSafeBase64(r));
			Singleton<PrefsUtil>.Instance.Set("receipt", receipt);

			Run("send Title/L2/ShopCategoryPanel OnLunaStoneClick", "wait 3");
			Assert.Equal("ルナストーン 50 個を購入して、\n所持数が 100 個になりました。", Label("Popup/Window/Message"));
			Run("tap Popup/Window/OKButton", "wait 3");
			Assert.True(string.IsNullOrEmpty(Singleton<PrefsUtil>.Instance.GetString("receipt")));

			Singleton<PrefsUtil>.Instance.Set("receipt", receipt);
			Singleton<PrefsUtil>.Instance.Save();
			OpenShopCategory(true);
			Run("send Title/L2/ShopCategoryPanel OnLunaStoneClick", "wait 3");
			Assert.Equal("このレシートは使用済みです。", Label("Popup/Window/Message"));
			Run("tap Popup/Window/OKButton", "wait 1");
			Assert.True(string.IsNullOrEmpty(Singleton<PrefsUtil>.Instance.GetString("receipt")));
			Assert.Equal(100, Stones);
		}

		[Fact]
		public void AReceiptSignedWithTheAccountSecretIsRefused()
		{
			OpenShopCategory();
			const string product = "jp.co.beltedor.lunastone.320";
			var util = Singleton<ConvertUtil>.Instance;
			var key = Account.Instance.Secret + "&" + Account.Instance.HashedId;
			var data = "{\"orderId\":\"GPA.1\",\"productId\":\"" + product + "\",\"developerPayload\":\"" + util.EncodeHMACSHA256(key, product) + "\"}";
			Singleton<PrefsUtil>.Instance.Set("receipt", util.EncodeUrlSafeBase64("{\"receipt\":" + System.Text.Json.JsonSerializer.Serialize(data)
				+ ",\"signature\":\"" + util.EncodeHMACSHA256(key, data) + "\"}"));

			Run("send Title/L2/ShopCategoryPanel OnLunaStoneClick", "wait 3");
			Assert.Equal("レシートが正しくありません。", Label("Popup/Window/Message"));
			Run("tap Popup/Window/OKButton", "wait 1");
			Assert.True(string.IsNullOrEmpty(Singleton<PrefsUtil>.Instance.GetString("receipt")));
			Assert.Equal(50, Stones);
		}

		[Fact]
		public void LawPageOpensFromTheShop()
		{
			OpenShopCategory();
			Run("send Title/L2/ShopCategoryPanel OnByelawClick", "wait 3");
			Assert.Equal("重要事項の説明", Label("Title/L3/SubHeaderPanel/SubHeader/Label"));
			Assert.True(Active("Title/L2/ShopLawPanel/Byelaw"));
		}

		[Fact]
		public void UnitLimitAlertLeadsToTheShopWhereSlotsAreBoughtWithStones()
		{
			OpenMyPage();
			SelectPopup.UnitLimitAlertPopup();
			Assert.Equal("枠拡張", Label("Title/L5/SelectPopup/PopUp/Right/Label"));
			Run("tap Title/L5/SelectPopup/PopUp/Right", "wait 3");

			Run("send Title/L2/ShopCategoryPanel OnExpandUnitsClick", "tap Popup/Window/OKButton", "wait 2");
			Assert.Equal("ユニット枠を105個に拡張しました", Label("Popup/Window/Message"));
			Assert.Equal(105, UserService.Instance.Player.MaxUnit);
			Assert.Equal("45", Label("Title/Game/headerObject/RightBG/LunaStone"));
		}

		[Fact]
		public void SlotsStopAtTheCeilingAndWithoutStones()
		{
			OpenShopCategory();
			for (var i = 0; i < 6; i++) {
				Run("send Title/L2/ShopCategoryPanel OnExpandFriendClick", "tap Popup/Window/OKButton", "wait 2", "tap Popup/Window/OKButton");
			}
			Assert.Equal(50, UserService.Instance.Player.MaxFriend);
			Run("send Title/L2/ShopCategoryPanel OnExpandFriendClick", "tap Popup/Window/OKButton", "wait 2");
			Assert.Equal("これ以上拡張できません。", Label("Popup/Window/Message"));
			Run("tap Popup/Window/OKButton", "wait 1");

			for (var i = 0; i < 4; i++) {
				Run("send Title/L2/ShopCategoryPanel OnExpandRegaliaClick", "tap Popup/Window/OKButton", "wait 2", "tap Popup/Window/OKButton");
			}
			Assert.Equal(0, Stones);
			Run("send Title/L2/ShopCategoryPanel OnExpandRegaliaClick", "tap Popup/Window/OKButton", "wait 1");
			Assert.Equal("ルナストーンが不足しています", Label("Popup/Window/Message"));
			Assert.Equal(120, UserService.Instance.Player.MaxRegalia);
		}

		[Fact]
		public void LuckyBagIsBoughtWithStonesOnceAndItsTicketsAreGiven()
		{
			const string Row = "Title/L5/FukubukuroPopUp/Row";
			OpenMyPage();
			var bag = UserService.Instance.FukubukuroMap[1];
			Assert.Equal(new[] { "チケット福袋", "プレミアム福袋" }, bag.ItemsMap.Values.Select(i => i.Name));
			// The popup's prefab holds a row for each of the bag's items.
			var popup = PopupComponent.PreparePopupPrefab<FukubukuroPopup>("Fukubukuro", "FukubukuroPopUp");
			typeof(FukubukuroPopup).GetField("fukubukuroItemRows", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
				.SetValue(popup, new[] { "Row1", "Row2" }.Select(row => popup.transform.Find(row).GetComponent<FukubukuroItemRow>()).ToList());
			popup.Open(1);
			Run("wait 1");
			Assert.Equal("25個で購入", Label(Row + "1/purchaseButtonLabel"));

			Run("tap " + Row + "1/purchaseButton", "wait 1");
			Assert.Equal("チケット福袋を\n25個で購入します。\n\nよろしいですか？\n(現在の所持個数50個)[-]", Label("Popup/Window/Message"));
			Run("tap Popup/Window/OKButton", "wait 2");
			Assert.Equal("購入が完了しました。\nアイテムはプレゼントボックスに送られました。", Label("Popup/Window/Message"));
			Run("tap Popup/Window/OKButton", "wait 1");
			Assert.Equal(25, Stones);
			Assert.False(Program.Find(Row + "1/purchaseButton").GetComponent<UIButton>().isEnabled);
			Run("send Title/Game OnPresentClick", "wait 2");
			Assert.Equal(new[] { 3, 1 }, UserService.Instance.Presents.Where(p => p.Message == "新春福袋のチケット福袋です。").Select(p => p.Count));
			Run("send Title/L5/PresentPopUp OnClose", "wait 1");

			Run("tap " + Row + "2/purchaseButton", "wait 1", "tap Popup/Window/OKButton", "wait 1");
			Assert.Equal("ルナストーンが不足しています\nショップへ行きますか？", Label("Title/L5/SelectPopup/PopUp/Text/ConfirmationText"));
			Assert.Equal(25, Stones);
		}

		[Fact]
		public void BoutiqueOpensFromTheShoppingMallWithItsUnitAndTexts()
		{
			const string Clothes = "Title/L2/BoutiquePanel/ChangeOfClothes/";
			OpenMyPage();
			Run("send Title/Game OnShoppingMallTap", "wait 3", "send Title/L2/ShoppingMall OnDressupItemTap", "wait 5");

			Assert.Equal("いらっしゃいませ！", Label(Clothes + "Character/BalloonAnchor/BalloonTween/Label"));
			Assert.Equal("メダルで着せ替えアイテムと交換できます。", Label(Clothes + "Select/DescriptionLine/Empty/Label"));
			Assert.True(Active(Clothes + "Character/Unit/UnitMotion"));
			Assert.Equal("10", Label(Clothes + "MedalAnchor/Medal2/Number"));
		}

		/// <summary>Acts as the boutique's prefabs: the panel's carousels under Item and the row prefab's item slots.</summary>
		static void BoutiquePrefabs()
		{
			var panel = Resources.Load<GameObject>("ShoppingMall/Prefabs/BoutiquePanel").transform;
			foreach (DressupPositionType position in System.Enum.GetValues(typeof(DressupPositionType))) {
				panel.Find("ChangeOfClothes/Select/Item/" + (int)position).GetComponent<BoutiqueCarousel>();
			}
			var row = Resources.Load<GameObject>("ShoppingMall/Prefabs/BoutiqueListRow").transform;
			typeof(BoutiqueListRow).GetField("itemList", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
				.SetValue(row.GetComponent<BoutiqueListRow>(), Enumerable.Range(0, 10).Select(i => row.Find("Item" + i)).ToList());
		}

		[Fact]
		public void BoutiqueTradesDressMedalsForAnItemOnce()
		{
			const string Clothes = "Title/L2/BoutiquePanel/ChangeOfClothes/";
			const string Description = Clothes + "Select/Description/";
			OpenMyPage();
			BoutiquePrefabs();
			Run("send Title/Game OnShoppingMallTap", "wait 3", "send Title/L2/ShoppingMall OnDressupItemTap", "wait 5");
			Assert.False(Active(Clothes + "Select/Item/1/Scroll View/grid/1/Item1"));

			Run("tap " + Clothes + "Select/Item/1/Scroll View/grid/1/Item0", "wait 1");
			Assert.Equal("銀のティアラ", Label(Description + "TitleLabel"));
			Run("tap " + Description + "Medal1/Primary", "wait 1", "tap Title/L5/ItemTradePopup/okButton");
			Assert.Equal("銀のティアラを\nドレスメダル6枚で\n交換しますか？", Label("Popup/Window/Message"));
			Run("tap Popup/Window/OKButton", "wait 2");
			Assert.Equal("銀のティアラ×1を受け取りました。", Label("Popup/Window/Message"));
			Run("tap Popup/Window/OKButton", "wait 3");
			Assert.Equal("4", Label(Clothes + "MedalAnchor/Medal2/Number"));
			Assert.Equal(1, UserService.Instance.GetItemCount(ItemType.DressupItem, 4));
			Assert.False(Program.Find(Description + "Medal1/Primary").GetComponent<UIButton>().isEnabled);

			Run("tap " + Clothes + "Select/Item/4/Scroll View/grid/1/Item0", "wait 1");
			Assert.Equal("天使の羽", Label(Description + "TitleLabel"));
			Assert.Equal("ドレスメダル8枚", Label(Description + "Medal1/Cost"));
			Assert.False(Program.Find(Description + "Medal1/Primary").GetComponent<UIButton>().isEnabled);
		}

		[Fact]
		public void FreeReleasedCallStartsItsTimerAndTheDailyFreeCallIsUsedUp()
		{
			OpenGachaTop();
			Run("tap " + Category + "0/leftButton/button", "wait 1", "tap Popup/Window/OKButton", "wait 1",
				"tap Title/L4/CallAnimationPanel/TextAreaPanel/Anchor/SkipButton", "wait 5");
			OpenMyPage(true);
			Run("send Title/Game OnGachaTap", "wait 5");
			Assert.Equal("200コールPtでコール", Label(Category + "0/leftButton/label"));

			Run("tap " + Tab + "1", "wait 2", "tap " + Category + "1/leftButton/button", "wait 1");
			Assert.Equal("レアコールを\nコールしますか？", Label("Popup/Window/Message"));
			Run("tap Popup/Window/OKButton", "wait 1", "tap Title/L4/CallAnimationPanel/TextAreaPanel/Anchor/SkipButton", "wait 5",
				"send Title/Game OnBackTap", "wait 5");
			Assert.StartsWith("無料コールまであと2", Label(Category + "1/leftButton/countLabel"));
			Assert.Equal("50個でコール", Label(Category + "1/leftButton/label"));
			Assert.Equal(50, Stones);
		}

		[Fact]
		public void TenCallWithBoughtStonesListsTheUnitsItDrew()
		{
			OpenShopCategory();
			Run("send Title/L2/ShopCategoryPanel OnLunaStoneClick", "wait 3", "tap Title/L5/ConfirmAgeLimitPopUp/PopUp/Over20Button", "wait 1");
			for (var i = 0; i < 2; i++) {
				AndroidJavaObject.PurchasableProductId = "jp.co.beltedor.lunastone.320";
				BuyButton(3).SendMessage("OnClick");
				Run("wait 2", "tap Popup/Window/OKButton", "wait 3");
			}
			Assert.Equal(690, Stones);
			var before = UnitCount;

			Run("send Title/Game OnGachaTap", "wait 5", "tap " + Tab + "3", "wait 2", "tap " + Category + "3/rightButton/button", "wait 1",
				"tap Popup/Window/OKButton", "wait 1", "tap Title/L4/CallAnimationPanel/TextAreaPanel/Anchor/SkipButton", "wait 5");
			Assert.Equal(before + 10, UnitCount);
			Assert.Equal(190, Stones);
			var names = Program.Find("Title/L2/ScoutResult/ListTween/List/Scroll View/grid").GetComponentsInChildren<UILabel>().Where(l => l.name == "Name").ToList();
			Assert.Equal(10, names.Count);
		}
	}
}
