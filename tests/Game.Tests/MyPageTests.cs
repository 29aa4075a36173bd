using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Program = Player.Program;
using static Game.Tests.Ui;

namespace Game.Tests
{
	/// <summary>The my page, driven from the Player: footer and back, bonuses, present box, missions, news.</summary>
	[Collection("Game")]
	public class MyPageTests
	{
		const string Home = "Title/L1/MyPagePanelWrapper/MyPagePanel/MyPage";
		const string Header = "Title/Game/headerObject";
		const string Presents = "Title/L5/PresentPopUp";
		const string Missions = "Title/L5/HomeMissionPopUp";
		const string News = "Title/L5/InformationPopUp";

		readonly GameFixture game;

		public MyPageTests(GameFixture game)
		{
			this.game = game;
		}

		// A new player on the my page; the day's login bonus shows first and a touch closes it. The prefabs may be set up first.
		void OpenMyPage(Action prefabs = null)
		{
			game.Relaunch(false);
			GameFixture.SeeIndividualTutorials();
			prefabs?.Invoke();
			Run("tap Popup/Window/CancelButton", "wait 5", "send Title/UI/TitleManager OnStartTap", "wait 5");
			Assert.True(Active("Title/L5/LoginBonus/NormalLoginBonus"));
			Run("touch", "wait 1");
			Assert.False(Active("Title/L5/LoginBonus"));
		}

		[Fact]
		public void FooterOpensEachPageAndBackReturnsHome()
		{
			OpenMyPage();
			var units = Program.Find(Home + "/Units").GetComponentsInChildren<CharacterModel>();
			Assert.Equal(new[] { 1001, 1002, 1003 }, units.Select(u => u.Unit.MasterId));
			Assert.Equal("3", Label(Home + "/StartMissionButton/CommonBadge/Badge/Label"));
			Run("back");
			Assert.Equal("アプリケーションを終了しますか？", Label("Popup/Window/Message"));
			Run("tap Popup/Window/CancelButton");

			var pages = new[] {
				Tuple.Create("OnQuestTap", typeof(ChapterAreaSelectPage)), Tuple.Create("OnUnitTap", typeof(UnitCategoryPage)),
				Tuple.Create("OnGachaTap", typeof(CallCategoryPage)), Tuple.Create("OnRealmTap", typeof(GuildSelectPage)),
				Tuple.Create("OnMenuTap", typeof(MenuPage))
			};
			foreach (var page in pages) {
				Run("send Title/Game " + page.Item1, "wait 2");
				Assert.IsType(page.Item2, Page.current);
				Run("back", "wait 2");
				Assert.IsType<MyPage>(Page.current);
			}

			Run("send Title/Game OnFriendClick", "wait 2");
			Assert.IsType<FriendMenuPage>(Page.current);
			Assert.True(Active("Title/L3/SubFooterPanel/SubFooter/BackButtonAnchor/BackButton"));
			Run("send Title/Game OnBackTap", "wait 2");
			Assert.IsType<MyPage>(Page.current);

			Run("send Title/Game OnFriendClick", "wait 2", "send Title/Game OnHomeTap", "wait 2", "back");
			Assert.True(Active("Popup/Window/Message"));
			Assert.Equal("アプリケーションを終了しますか？", Label("Popup/Window/Message"));
		}

		[Fact]
		public void HeaderCountsDownTheStaminaOfATiredPlayer()
		{
			game.Relaunch(false);
			Run("tap Popup/Window/CancelButton", "wait 5");
			TakeOver("AB12CD34EF", "kishi1234");
			Run("tap Popup/Window/OKButton", "wait 5", "send Title/UI/TitleManager OnStartTap", "wait 5", "touch", "wait 1");

			Assert.Equal("60/80", Label(Header + "/Stamina/StaminaNumber"));
			var rest = Label(Header + "/Stamina/Rest");
			Assert.StartsWith("回復まで", rest);
			System.Threading.Thread.Sleep(1000);
			Run("wait 1.5");
			Assert.NotEqual(rest, Label(Header + "/Stamina/Rest"));
		}

		[Fact]
		public void LoginBonusShowsOnceADayAndThePoolBonusOnceItHasFilled()
		{
			OpenMyPage();
			Run("send Title/L2/MyPage OnPoolBonusClick", "wait 2");
			Assert.Equal("×600\nを受け取りました", Label("Title/L5/PoolBonusPopUp/PopUp/Message"));
			Assert.Equal("1,600", Label(Header + "/RightBG/Mira"));

			Run("tap Title/L5/PoolBonusPopUp/PopUp/OKButton", "wait 1", "send Title/L2/MyPage OnPoolBonusClick", "wait 1");
			Assert.Equal("おさんぽLv.2", Label("Title/L5/PoolBonusBalloon/Balloon/Status/Lv"));
			Assert.Equal("あと1,900ゼル拾うとLvUP", Label("Title/L5/PoolBonusBalloon/Balloon/Status/Next"));
			Assert.Equal("1,600", Label(Header + "/RightBG/Mira"));

			game.Relaunch(true);
			Run("wait 5", "send Title/UI/TitleManager OnStartTap", "wait 5");
			Assert.IsType<MyPage>(Page.current);
			Assert.False(Active("Title/L5/LoginBonus"));
		}

		[Fact]
		public void PresentsAreReceivedOneOrAllAndLeaveTheBox()
		{
			OpenMyPage();
			Assert.Equal("5", Label(Home + "/Present/CommonBadge/Badge/Label"));
			Run("send Title/Game OnPresentClick", "wait 2");
			var titles = Program.Find(Presents + "/grid").GetComponentsInChildren<UILabel>().Where(l => l.name == "TitleLabel").Select(l => l.text);
			Assert.Equal(new[] { "ミラ x 1,000", "聖女セシリア x 1", "コールチケット x 2", "ルナストーン x 50", "ミラ x 5,000" }, titles);

			Run("tap " + Presents + "/grid/PresentItem(Clone)/Button", "wait 2");
			Assert.Equal("2,000", Label(Header + "/RightBG/Mira"));
			Assert.Equal(4, UserService.Instance.Presents.Count);
			var units = UserService.Instance.UnitMap.Count;

			Run("send " + Presents + " OnAllReceiveClick", "tap Popup/Window/OKButton", "wait 2");
			Assert.Equal("7,000", Label(Header + "/RightBG/Mira"));
			Assert.Equal("100", Label(Header + "/RightBG/LunaStone"));
			Assert.Equal(units + 1, UserService.Instance.UnitMap.Count);
			Assert.Equal(3, UserService.Instance.GetItemCount(ItemType.GachaTicket, 1));
			Assert.Equal("プレゼントボックスには何も送られていません", Label(Presents + "/messageTransform"));

			Run("send " + Presents + " OnAllReceiveClick");
			Assert.Equal("受け取れるアイテムがありません。", Label("Popup/Window/Message"));
			Run("tap Popup/Window/OKButton", "send " + Presents + " OnToggleClick", "wait 1");
			Assert.Equal(5, Program.Find(Presents + "/grid").transform.childCount);
			Run("back", "wait 1");
			Assert.False(Active(Presents));
			Assert.False(Active(Home + "/Present/CommonBadge"));
		}
	
		[Fact]
		public void AppliedMissionsSendTheirRewardsToThePresentBox()
		{
			OpenMyPage();
			Assert.Equal("!", Label(Home + "/Mission/CommonBadge/Badge/Label"));
			Run("send Title/Game OnMissionTap", "wait 2");
			var progress = Program.Find(Missions + "/missionListView/grid").GetComponentsInChildren<UILabel>().Where(l => l.name == "achievementLabel");
			Assert.Equal(new[] { "達成度1/1", "達成度0/3" }, progress.Select(l => l.text));
			Assert.Equal("ログインする", Label(Missions + "/missionListView/grid/itemPrefab(Clone)/descriptionLabel"));

			Run("tap " + Missions + "/missionListView/grid/itemPrefab(Clone)/button", "wait 2");
			Assert.Equal("ルナストーン×5", Label(Missions + "/MissionBonusItem/PopUp/GetItem/ItemName"));
			Run("touch", "wait 2");
			Assert.Equal(1, Program.Find(Missions + "/missionListView/grid").transform.childCount);
			Run("send " + Missions + " OnAllReceiveClick");
			Assert.Equal("達成済みのミッションがありません。", Label("Popup/Window/Message"));
			Run("tap Popup/Window/OKButton", "tap " + Missions + "/MissionPopUp/Mission/OK", "wait 1");

			API.Requester.StartWith(new API.ApplyMissionsRequest { MissionIds = new System.Collections.Generic.List<object> { 2 } });
			Run("wait 2");
			Assert.Equal("達成していないミッションの報酬は受け取れません。", Label("Popup/Window/Message"));
			Run("tap Popup/Window/OKButton", "send Title/Game OnPresentClick", "wait 2");
			Assert.Equal(new[] { "ミッション「ログインする」の報酬です。" },
				UserService.Instance.Presents.Select(p => p.Message).Where(m => m.StartsWith("ミッション")));
		}
	
		static void SetSerialized(object target, string field, object value)
		{
			target.GetType().GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(target, value);
		}

		/// <summary>Acts as the start-dash popup's prefab: its step tabs and panels "1" to "4" and a poster for each step achievement.</summary>
		void StartDashPrefab()
		{
			var prefab = Resources.Load<GameObject>("MyPage/Prefabs/StartDashAchievementPopup").transform;
			var popup = prefab.GetComponent<StartDashAchievementPopup>();
			var steps = Enumerable.Range(1, 4).ToList();
			SetSerialized(popup, "tabObjectList", steps.Select(i => prefab.Find("Tab/" + i).GetComponent<UIToggle>()).ToList());
			SetSerialized(popup, "panelObjectList", steps.Select(i => prefab.Find("Panel/" + i).gameObject).ToList());
			SetSerialized(popup, "achievementPosterList", game.Server.State.Seed.StartDashAchievements.Where(a => !a.IsCompleteBonus).Select(a => {
				var poster = prefab.Find("Panel/" + a.StepId + "/Poster" + a.Id).GetComponent<StartDashAchievementPoster>();
				SetSerialized(poster, "id", a.Id);
				return poster;
			}).ToList());
		}

		[Fact]
		public void StartDashStampsTheClearedAchievementsThenAsksForAReview()
		{
			const string Popup = "Title/L5/StartDashAchievementPopup/";
			OpenMyPage();
			StartDashPrefab();
			Run("send Title/Game OnStartMissionClick", "wait 2");
			var bonuses = new System.Collections.Generic.List<string>();
			for (var i = 0; i < 4; i++) {
				bonuses.Add((Active(Popup + "Panel/1") ? "1 " : "2 ") + Label("Title/L5/MissionBonusItem/PopUp/GetItem/ItemName"));
				Run("touch", "wait 2");
			}
			Assert.Equal(new[] { "1 ルナストーン×5", "1 ミラ×1000", "1 ルナストーン×20", "2 ミラ×2000" }, bonuses);
			Run("wait 1");

			Assert.False(Active(Popup));
			Run("tap Title/L5/ReviewPopup/PopUp/OK", "wait 1");
			Assert.Equal(Setting.Instance.StoreURL, Application.LastOpenedURL);
			Assert.False(Active("Title/L5/ReviewPopup"));
			Assert.NotEmpty(Page.manager.footerButtons);
			Assert.All(Page.manager.footerButtons, b => Assert.True(b.isEnabled, b.name));
			Assert.True(Page.manager.menuButton.isEnabled);
			Run("send Title/Game OnPresentClick", "wait 2");
			Assert.Equal(4, UserService.Instance.Presents.Count(p => p.Message.StartsWith("スタートダッシュミッション")));
		}

		[Fact]
		public void StartDashPosterJumpsToThePlayerInformation()
		{
			OpenMyPage();
			StartDashPrefab();
			Run("send Title/Game OnStartMissionClick", "wait 2", "touch", "wait 1", "touch", "wait 2", "touch", "wait 2", "touch", "wait 3",
				"tap Title/L5/ReviewPopup/PopUp/Cancel", "wait 1", "send Title/Game OnStartMissionClick", "wait 2");
			Assert.True(Active("Title/L5/StartDashAchievementPopup/Panel/2"));
			Run("tap Title/L5/StartDashAchievementPopup/Tab/1", "wait 1");
			Assert.True(Active("Title/L5/StartDashAchievementPopup/Panel/1"));
			Run("send Title/L5/StartDashAchievementPopup ToPlayerDetailPage", "wait 3");
			Assert.IsType<PlayerInformationPage>(Page.current);
		}

		[Fact]
		public void HomeBannersShowByTheirPlaceAndATapFollowsTheCommand()
		{
			const string Primary = Home + "/Campaign/HomePrimaryBannerBadge(Clone)";
			OpenMyPage(() => {
				Resources.Load<GameObject>("MyPage/Prefabs/HomePrimaryBannerBadge").GetComponent<HomeBanner>().location = Banner.Location.Primary;
				Resources.Load<GameObject>("MyPage/Prefabs/HomeQuestBannerBadge").GetComponent<HomeBanner>().location = Banner.Location.Quest;
			});
			var shown = Program.Find(Primary).GetComponentInChildren<UICenterOnChild>().transform;
			Assert.Equal(2, shown.childCount);
			Assert.Equal(1, Program.Find(Home + "/HomeQuestBannerBadge(Clone)").GetComponentInChildren<UICenterOnChild>().transform.childCount);

			shown.GetChild(1).SendMessage("OnClick");
			Run("wait 3");
			Assert.Equal(4, Assert.IsType<CallCategoryPage>(Page.current).PreparedGachaInterfaceId);
		}

		[Fact]
		public void NewsLoadsTheInformationPagesAndTheirLinksReachTheGame()
		{
			OpenMyPage();
			Setting.Instance.InformationHost = "127.0.0.1:" + game.Server.Port;
			Assert.Equal("!", Label(Home + "/NoticeButton/CommonBadge/Badge/Label"));
			Run("send Title/Game OnInformationClick", "wait 3");
			var back = Program.Find(News + "/cancelButton").GetComponent<UIButton>();
			Run("send " + News + "/browser Load http://" + Setting.Instance.InformationHost + "/information/event", "wait 2");
			Assert.True(back.isEnabled);
			Run("send " + News + " OnClickBack", "wait 2");
			Assert.False(back.isEnabled);

			Run("send " + News + "/browser Load uniwebview://link?url=https%3A%2F%2Fexample.com%2F&name=公式サイト");
			Assert.Equal("ブラウザで公式サイトを開きます。よろしいですか？", Label("Popup/Window/Message"));
			Run("tap Popup/Window/CancelButton", "send " + News + "/browser Load uniwebview://gacha?ui_id=1", "wait 2");
			Assert.IsType<CallCategoryPage>(Page.current);
			Assert.False(Active(News));
		}
	}
}
