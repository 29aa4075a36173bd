using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Program = Player.Program;
using static Game.Tests.Ui;

namespace Game.Tests
{
	/// <summary>Guilds, reached from the my page's realm button, each test on a fresh server with the seed's guilds.</summary>
	[Collection("Game")]
	public class GuildTests : IDisposable
	{
		const string Master = "GUILDMAST1";
		const string Member = "GUILDMEMB2";
		const string Solo = "GUILDSOLO3";
		const string Category = "Title/L2/GuildCategoryPanel";
		const string Select = "Title/L2/GuildSelectPanel";
		const string Setting = "Title/L2/GuildSettingPanel/GuildSetting/Setting/";

		readonly GameFixture game;
		readonly GameServer.Server server = new GameServer.Server();

		public GuildTests(GameFixture game)
		{
			this.game = game;
			server.State.Seed.NewPlayer.TutorialStep = (int)TutorialStep.Finished;
			server.Start();
		}

		public void Dispose()
		{
			server.Dispose();
		}

		static Transform Items(string grid)
		{
			var go = Program.Find(grid);
			Assert.True(go != null, "missing " + grid);
			return go.transform;
		}

		static string[] Texts(string grid, string label)
		{
			return Items(grid).Cast<Transform>().Where(item => item.gameObject.activeSelf)
				.Select(item => item.Find(label).GetComponent<UILabel>().text).ToArray();
		}

		static void TapItem(string grid, int index, string button)
		{
			Items(grid).GetChild(index).Find(button).gameObject.SendMessage("OnClick");
			Program.Wait(1);
		}

		static bool Enabled(string path)
		{
			return Program.Find(path).GetComponent<UIButton>().isEnabled;
		}

		// Signs up on this test's server, takes over a seed account when given, and opens the guild from the my page.
		void OpenGuild(string code = null)
		{
			game.Relaunch(false, server);
			GameFixture.SeeIndividualTutorials();
			Run("tap Popup/Window/CancelButton", "wait 5");
			if (code != null) {
				TakeOver(code, "kishi1234");
				Run("tap Popup/Window/OKButton", "wait 5");
			}
			Run("send Title/UI/TitleManager OnStartTap", "wait 5", "send Title/Game OnRealmTap", "wait 3");
		}

		const string GuildList = "Title/L2/GuildListPanel/GuildList/List/Scroll View/Grid";

		[Fact]
		public void NewPlayerFindsAGuildAppliesCancelsAndJoinsAnother()
		{
			OpenGuild();
			Run("send " + Select + " OnSearchGuildTap", "wait 2", "send Title/L2/GuildSearchPanel OnSearchRecommendedGuildTap", "wait 3");
			Assert.Equal(new[] { "暁の騎士団", "星屑の旅団", "紅蓮の牙" }, Texts(GuildList, "GuildName"));
			Assert.Equal("4/20", Label(GuildList + "/暁の騎士団/Member/Number"));

			Run("tap " + GuildList + "/紅蓮の牙/Button1", "wait 3");
			Assert.Equal("ギルドバトル上位を目指します", Label("Title/L2/GuildDetailPanel/GuildDetail/Comment/GuildComment/Comment"));
			Assert.Equal("鍛冶場Lv.4", Label("Title/L2/GuildDetailPanel/GuildDetail/Comment/GuildComment/Level/BlacksmithLevel"));
			Run("tap Title/L2/GuildDetailPanel/GuildDetail/Button/EntryButton", "wait 2");
			Assert.Equal("申請を取り下げる", Label("Title/L2/GuildDetailPanel/GuildDetail/Button/EntryButton/Label"));

			Run("send Title/Game OnBackTap", "wait 2", "send Title/Game OnBackTap", "wait 2", "send Title/Game OnBackTap", "wait 2",
				"send " + Select + " OnGuildRequestListTap", "wait 3");
			Assert.Equal(new[] { "紅蓮の牙" }, Texts("Title/L2/GuildRequestListPanel/GuildList/List/Scroll View/Grid", "GuildName"));
			Run("tap Title/L2/GuildRequestListPanel/GuildList/List/Scroll View/Grid/紅蓮の牙/Button2", "wait 2");
			Assert.Equal("加入申請する", Label("Title/L2/GuildRequestListPanel/GuildList/List/Scroll View/Grid/紅蓮の牙/Button2/Label"));
			Assert.Empty(UserService.Instance.SubscriptionGuildIds);

			Run("send Title/Game OnBackTap", "wait 2", "send " + Select + " OnSearchGuildTap", "wait 2",
				"send Title/L2/GuildSearchPanel OnSearchRecommendedGuildTap", "wait 3",
				"tap " + GuildList + "/星屑の旅団/Button2", "tap Popup/Window/OKButton", "wait 4");
			Assert.Equal("星屑の旅団", Label("Title/L3/GuildHeaderPanel/GuildHeader/Name"));
			Assert.NotNull(Program.Find(Category));
		}

		[Fact]
		public void SearchByConditionsFiltersByNameAndSaysWhenNothingMatches()
		{
			OpenGuild();
			Run("send " + Select + " OnSearchGuildTap", "wait 2");
			var name = Program.Find("Title/L2/GuildSearchPanel").transform.Find("GuildSearch/Search/Name").GetComponentInChildren<UIInput>();
			name.value = "騎士";
			Run("send Title/L2/GuildSearchPanel OnSearchGuildTap", "wait 3");
			Assert.Equal(new[] { "暁の騎士団" }, Texts(GuildList, "GuildName"));

			Run("send Title/Game OnBackTap", "wait 2");
			name.value = "海賊";
			Run("send Title/L2/GuildSearchPanel OnSearchGuildTap", "wait 3");
			Assert.Empty(Texts(GuildList, "GuildName"));
			Assert.Equal("条件に一致するギルドがありません", Label("Title/L2/GuildListPanel/GuildList/Message"));
		}

		const string Invitations = "Title/L2/GuildInvitationListPanel1/GuildInvitationList/List/Scroll View/Grid";

		[Fact]
		public void InvitationsAreDeclinedOrAccepted()
		{
			OpenGuild(Solo);
			Assert.Equal("2", Label(Select + "/GuildSelect/List/Scroll View/Grid/4/Button/CommonBadge/Badge/Label"));
			Run("send " + Select + " OnGuildScoutListTap", "wait 3");
			Assert.Equal(new[] { "星屑の旅団", "紅蓮の牙" }, Texts(Invitations, "GuildName"));

			TapItem(Invitations, 0, "Button2");
			Assert.Equal("拒否しますか?", Label("Popup/Window/Message"));
			Run("tap Popup/Window/OKButton", "wait 2");
			Assert.Equal(new[] { "紅蓮の牙" }, Texts(Invitations, "GuildName"));

			TapItem(Invitations, 0, "Button3");
			Run("tap Popup/Window/OKButton", "wait 4");
			Assert.Equal("紅蓮の牙", Label("Title/L3/GuildHeaderPanel/GuildHeader/Name"));
			Assert.Equal(2, UserService.Instance.Guild.MembersCount);
		}

		const string CreatePopup = "Title/L5/GuildCreatePopUp/PopUp";

		[Fact]
		public void CreatingAGuildNeedsANameNoOtherGuildHas()
		{
			OpenGuild(Solo);
			Run("send " + Select + " OnCreateGuildTap", "wait 1", "tap " + CreatePopup + "/OK");
			Assert.Equal("ギルド名を入力してください", Label("Popup/Window/Message"));
			Run("tap Popup/Window/OKButton", "send " + Select + " OnCreateGuildTap", "wait 1",
				"send " + CreatePopup + "/GuildName/Text set_value 暁の騎士団", "tap " + CreatePopup + "/OK", "tap Popup/Window/OKButton", "wait 2");
			Assert.Equal("そのギルド名は既に使われています", Label("Popup/Window/Message"));

			Run("tap Popup/Window/OKButton", "send " + Select + " OnCreateGuildTap", "wait 1",
				"send " + CreatePopup + "/GuildName/Text set_value 月影の円卓", "tap " + CreatePopup + "/OK");
			Assert.Equal("スペアレルムのギルド[EB5555]月影の円卓[-]を作成しますか?", Label("Popup/Window/Message"));
			Run("tap Popup/Window/OKButton", "wait 2");
			Assert.Equal("ギルドを作成しました", Label("Popup/Window/Message"));
			Run("tap Popup/Window/OKButton", "wait 4");
			Assert.Equal("月影の円卓", Label("Title/L3/GuildHeaderPanel/GuildHeader/Name"));
			Assert.Equal(GuildMemberRole.Master, UserService.Instance.PlayerAsGuildMember.Role);
		}

		const string Installation = "Title/L5/GuildInstallationPopUp/";

		[Fact]
		public void GuildHomeShowsTheFacilitiesAndInvestingRaisesALevel()
		{
			OpenGuild(Master);
			Run("send " + Category + " OnGuildMenuTap");
			Assert.Equal("毎日ログインで仲良く遊びましょう", Label(Category + "/GuildCategory/Category/ButtonTween/CommentTween/GuildComment/Comment"));
			Assert.Equal("鍛冶場Lv.3", Label(Category + "/GuildCategory/Category/ButtonTween/CommentTween/GuildComment/Level/BlacksmithLevel"));

			Run("send " + Category + " OnBlacksmithTap", "wait 2",
				"tap " + Installation + "invest100000Button", "tap " + Installation + "invest10000Button");
			Assert.Equal("110,000", Label(Installation + "investCountTransform/Count"));
			Assert.False(Enabled(Installation + "invest100000Button"));
			Run("tap " + Installation + "okButton", "wait 3");
			Assert.Equal("鍛冶場 Lv.4", Label(Installation + "titleLabel"));
			Assert.Equal("390,000", Label("Title/Game/headerObject/RightBG/Mira"));
			Assert.Equal(4, UserService.Instance.Guild.Blacksmith.CurrentLevel);
		}

		[Fact]
		public void TheTrainingRoomTakesContributionPointsToItsNextLevel()
		{
			OpenGuild(Master);
			Run("send " + Category + " OnTrainingRoomTap", "wait 2");
			Assert.Equal("28,000貢献pt", Label(Installation + "installationStatusTransform/Slider/Number"));
			Run(Enumerable.Repeat("tap " + Installation + "invest10000Button", 2).Concat(Enumerable.Repeat("tap " + Installation + "invest1000Button", 8)).ToArray());
			Assert.Equal("訓練所 Lv.2[23FFAAFF]+1[-]", Label(Installation + "titleLabel"));
			Run("tap " + Installation + "okButton", "wait 3");
			Assert.Equal(new[] { "訓練所 Lv.3", "獲得GP ＋15.00 %", "2,000" }, new[] { "titleLabel", "installationStatusTransform/BG/Status",
				"investCountTransform/Gold" }.Select(path => Label(Installation + path)));
			Assert.Equal(3, UserService.Instance.Guild.FacilityMap[GuildFacility.Type.TrainingRoom].CurrentLevel);
		}

		[Fact]
		public void AMemberLeavesAndWaitsBeforeJoiningAgainButTheMasterMayNotLeaveMembersBehind()
		{
			OpenGuild(Master);
			Run("send " + Category + " OnDropoutTap", "tap Popup/Window/OKButton", "wait 2");
			Assert.Equal("ギルドマスターは脱退できません。先にギルドマスターを交代してください", Label("Popup/Window/Message"));

			OpenGuild(Member);
			Run("send " + Category + " OnDropoutTap");
			Assert.Equal("ギルドを脱退しますか?", Label("Popup/Window/Message"));
			Run("tap Popup/Window/OKButton", "wait 2", "tap Popup/Window/OKButton", "wait 3");
			Assert.False(UserService.Instance.BelongsToGuild);
			Assert.False(UserService.Instance.Player.CanJoinGuild);
			Assert.Equal("[fa7869](加入制限解除後に可能）[-]", Label(Select + "/GuildSelect/List/Scroll View/Grid/2/Button/Label"));
			Assert.False(Enabled(Select + "/GuildSelect/List/Scroll View/Grid/2/Button"));
		}

		const string Authority = "Title/L2/AuthorityManagementListPanel/AuthorityManagementList/Scroll View/grid";

		[Fact]
		public void TheMasterGrantsBansAndHandsOverAndThenMayDoNoMore()
		{
			OpenGuild(Master);
			Run("send " + Category + " OnMemberTap", "wait 3");
			Assert.Equal(new[] { "ローラン(ギルドマスター)", "セレナ(サブマスター)", "ミハイル", "ユーリ" },
				Texts("Title/L2/GuildMemberListPanel/GuildMemberList/Scroll View/grid", "Member/MemberStatus/Name"));

			Run("send Title/Game OnBackTap", "wait 2", "send " + Category + " OnSettingTap", "wait 3", "tap " + Setting + "AuthorityManagement/Button", "wait 3");
			Assert.False(Items(Authority).GetChild(0).Find("Member/Button1").GetComponent<UIButton>().isEnabled);
			TapItem(Authority, 2, "Member/Button3");
			Assert.Equal("ミハイルを\nサブマスターに任命しますか？", Label("Popup/Window/Message"));
			Run("tap Popup/Window/OKButton", "wait 2");
			Assert.Equal("ミハイル(サブマスター)", Texts(Authority, "Member/MemberStatus/Name")[2]);

			TapItem(Authority, 3, "Member/Button1");
			Run("tap Popup/Window/OKButton", "wait 2");
			Assert.Equal(new[] { "ローラン(ギルドマスター)", "セレナ(サブマスター)", "ミハイル(サブマスター)" }, Texts(Authority, "Member/MemberStatus/Name"));

			TapItem(Authority, 1, "Member/Button2");
			Run("tap Popup/Window/OKButton", "wait 2");
			Assert.Equal(new[] { "ローラン", "セレナ(ギルドマスター)", "ミハイル(サブマスター)" }, Texts(Authority, "Member/MemberStatus/Name"));
			Assert.Equal("セレナ", UserService.Instance.Guild.Master.Name);
			Assert.All(Items(Authority).Cast<Transform>(), item => Assert.False(item.Find("Member/Button2").GetComponent<UIButton>().isEnabled));
		}

		const string Applications = "Title/L2/GuildParticipationApplicationListPanel/GuildParticipationApplicationList/Scroll View/grid";

		[Fact]
		public void JoinApplicationsAreApprovedOrRejected()
		{
			OpenGuild(Master);
			Run("send " + Category + " OnScoutTap", "wait 3", "tap Title/L2/ScoutPanel/Scout/List/2/Button", "wait 3");
			Assert.Equal(new[] { "カイ", "ノエル" }, Texts(Applications, "GuildParticipationApplication/Status/Name"));

			TapItem(Applications, 0, "GuildParticipationApplication/Button2");
			Assert.Equal("[2d1e0f]カイの申請を[fa7869]承認[-]しますか？", Label("Popup/Window/Message"));
			Run("tap Popup/Window/OKButton", "wait 2");
			TapItem(Applications, 0, "GuildParticipationApplication/Button1");
			Run("tap Popup/Window/OKButton", "wait 2");
			Assert.Empty(Texts(Applications, "GuildParticipationApplication/Status/Name"));

			Run("send Title/Game OnBackTap", "wait 2", "send Title/Game OnBackTap", "wait 2", "send " + Category + " OnMemberTap", "wait 3");
			Assert.Equal(new[] { "ローラン(ギルドマスター)", "セレナ(サブマスター)", "ミハイル", "ユーリ", "カイ" },
				Texts("Title/L2/GuildMemberListPanel/GuildMemberList/Scroll View/grid", "Member/MemberStatus/Name"));
		}

		[Fact]
		public void SettingsChangeNameActionPlanRecruitingAndMemo()
		{
			OpenGuild(Master);
			Run("send " + Category + " OnSettingTap", "wait 3", "tap " + Setting + "GuildName/Button", "wait 1",
				"tap Title/L5/GuildNameEditPopup/PopUp/OK");
			Assert.Equal("ギルド名が変更されていません", Label("Popup/Window/Message"));
			Run("tap Popup/Window/OKButton", "send Title/L5/GuildNameEditPopup/PopUp/GuildName/Text set_value 黎明の騎士団",
				"tap Title/L5/GuildNameEditPopup/PopUp/OK", "tap Popup/Window/OKButton", "wait 2");
			Assert.Equal("黎明の騎士団", Label(Setting + "GuildName/Label"));
			Assert.Equal("黎明の騎士団", Label("Title/L3/GuildHeaderPanel/GuildHeader/Name"));

			Run("tap " + Setting + "ActionPlan/Button", "wait 1", "tap Title/L5/GuildActionPlanPopUp/PopUp/ActionPlan/4",
				"tap Title/L5/GuildActionPlanPopUp/PopUp/OK", "wait 2",
				"tap " + Setting + "Certification/Button", "wait 1", "tap Title/L5/GuildAuthenticationPopUp/PopUp/Recruiting/Button/SwitchButton",
				"tap Title/L5/GuildAuthenticationPopUp/PopUp/Auth/Button/SwitchButton", "tap Title/L5/GuildAuthenticationPopUp/PopUp/OK", "wait 2",
				"tap " + Setting + "Memo/Button", "wait 1", "send Title/L5/GuildMemoEditPopup/PopUp/GuildMemo/Text set_value 週末に集まりましょう",
				"tap Title/L5/GuildMemoEditPopup/PopUp/OK", "wait 2");
			Assert.Equal("がっつり", Label(Setting + "ActionPlan/Label"));
			Assert.Equal("メンバー募集しない / 自動承認", Label(Setting + "Certification/Label"));
			Assert.Equal("週末に集まりましょう", UserService.Instance.Guild.Memo);

			Run("tap " + Setting + "GuildName/Button", "wait 1");
			Assert.False(Enabled("Title/L5/GuildNameEditPopup/PopUp/OK"));

			Run("send Title/Game OnBackTap", "wait 2", "send Title/Game OnHomeTap", "wait 2", "send Title/Game OnRealmTap", "wait 3",
				"send " + Category + " OnGuildMenuTap");
			Assert.Equal("週末に集まりましょう", Label(Category + "/GuildCategory/Category/ButtonTween/CommentTween/GuildComment/Comment"));
		}

		[Fact]
		public void AnOrdinaryMemberMayNotChangeSettingsOrScout()
		{
			OpenGuild(Member);
			Run("send " + Category + " OnSettingTap", "wait 3");
			Assert.False(Enabled(Setting + "GuildName/Button"));
			Assert.False(Enabled(Setting + "Memo/Button"));
			Assert.False(Enabled(Setting + "AuthorityManagement/Button"));
			Run("send Title/Game OnBackTap", "wait 2", "send " + Category + " OnScoutTap", "wait 3");
			Assert.False(Enabled("Title/L2/ScoutPanel/Scout/List/1/Button"));
			Assert.False(Enabled("Title/L2/ScoutPanel/Scout/List/2/Button"));
		}

		const string Scouts = "Title/L2/ScoutSearchListPanel/ScoutSearchList/Scroll View/grid";

		[Fact]
		public void APlayerWaitsForAScoutAndAMasterFindsAndScoutsThem()
		{
			OpenGuild();
			Run("send " + Select + " OnWaitingTap", "wait 3");
			var playStyle = Program.Find("Title/L2/WaitingPanel").transform.Find("Waiting/Search/PlayStyle/BG").GetComponent<UIPopupList>();
			foreach (var style in Guild.PlayStyleDisplayStringMap.Values) {
				playStyle.AddItem(style);
			}
			playStyle.value = "こつこつ";
			Run("send Title/L2/WaitingPanel OnWaitingTap", "wait 2");
			Assert.Equal("スカウト待ちに登録しました", Label("Popup/Window/Message"));

			OpenGuild(Master);
			Run("send " + Category + " OnScoutTap", "wait 3", "tap Title/L2/ScoutPanel/Scout/List/1/Button", "wait 3",
				"tap Title/L2/ScoutSearchPanel/ScoutSearch/Search/OK", "wait 3");
			var names = Texts(Scouts, "Scout/ScoutStatus/Name");
			Assert.Equal(new[] { "カイ", "ノエル", "リオ", "ゲスト" }, names);

			TapItem(Scouts, 3, "Scout");
			Run("wait 2", "tap Title/L2/PlayerInformationPanel/PlayerInformation/BottomCategory/FriendButton/Scout");
			Assert.Equal("ゲストを\nスカウトしますか？", Label("Popup/Window/Message"));
			Run("tap Popup/Window/OKButton", "wait 3");
			Assert.DoesNotContain("ゲスト", Texts(Scouts, "Scout/ScoutStatus/Name"));

			Run("send Title/Game OnBackTap", "wait 2", "tap Title/L2/ScoutSearchPanel/ScoutSearch/Search/OK", "wait 3");
			TapItem(Scouts, 3, "Scout");
			Run("wait 2");
			Assert.Equal("スカウト済", Label("Title/L2/PlayerInformationPanel/PlayerInformation/BottomCategory/FriendButton/Scout/Label"));
		}
	}
}
