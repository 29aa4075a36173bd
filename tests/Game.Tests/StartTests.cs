using System.IO;
using UnityEngine;
using Xunit;
using Program = Player.Program;
using static Game.Tests.Ui;

namespace Game.Tests
{
	/// <summary>The start, driven from the Player as a person would: title, sign-up, login, my page.</summary>
	[Collection("Game")]
	public class StartTests
	{
		readonly GameFixture game;

		public StartTests(GameFixture game)
		{
			this.game = game;
		}

		void SignUpNewPlayer()
		{
			game.Relaunch(false);
			Assert.Equal("引き継ぎ確認", Label("Popup/Window/Title"));
			Run("tap Popup/Window/CancelButton", "wait 5");
			Assert.True(Active("Title/UI/TitleManager/Start"));
		}

		[Fact]
		public void TitleSignsUpThenLogsInWithTheSavedAccount()
		{
			SignUpNewPlayer();
			Assert.Equal("Version. 1.0.0(1)", Label("Title/UI/TitleManager/VersionLabel"));
			Assert.True(Account.Instance.IsSignUp);
			var clientId = Account.Instance.Id;

			game.Relaunch(true);
			Run("wait 5");
			Assert.False(Active("Popup/Window"));
			Assert.True(Active("Title/UI/TitleManager/Start"));
			Assert.Equal(clientId, Account.Instance.Id);
		}

		[Fact]
		public void StartOpensTheMyPageWithThePlayersData()
		{
			SignUpNewPlayer();
			Run("send Title/UI/TitleManager OnStartTap", "wait 5");

			Assert.Equal("MyPageController", GameKit.LocateService.Instance.CurrentControllerName);
			Assert.Equal("ゲスト", Label("Title/Game/headerObject/Name"));
			Assert.Equal("1", Label("Title/Game/headerObject/Rank/Number"));
			Assert.Equal("20/20", Label("Title/Game/headerObject/Stamina/StaminaNumber"));
			Assert.Equal("1,000", Label("Title/Game/headerObject/RightBG/Mira"));
			Assert.Equal("50", Label("Title/Game/headerObject/RightBG/LunaStone"));
		}

		[Fact]
		public void TakeOverMovesTheAccountAndAWrongPasswordFails()
		{
			SignUpNewPlayer();
			var ownId = Account.Instance.Id;
			TakeOver("AB12CD34EF", "wrong");
			Assert.Equal("引き継ぎコードまたはパスワードが正しくありません。", Label("Popup/Window/Message"));
			Run("tap Popup/Window/OKButton", "wait 1");
			Assert.Equal(ownId, Account.Instance.Id);

			TakeOver("AB12CD34EF", "kishi1234");
			Assert.Equal("引き継ぎ成功", Label("Popup/Window/Title"));
			Run("tap Popup/Window/OKButton", "wait 5", "send Title/UI/TitleManager OnStartTap", "wait 5");
			Assert.NotEqual(ownId, Account.Instance.Id);
			Assert.Equal("アリス", Label("Title/Game/headerObject/Name"));
			Assert.Equal("123,456", Label("Title/Game/headerObject/RightBG/Mira"));
		}

		[Fact]
		public void CacheClearAsksFirstAndTheTitlePopupsOpen()
		{
			SignUpNewPlayer();
			var cached = Path.Combine(ResourceService.CacheRoot, "bundle");
			Directory.CreateDirectory(ResourceService.CacheRoot);
			File.WriteAllText(cached, "x");

			Run("send Title/UI/TitleManager OnClickCacheClear", "tap Popup/Window/CancelButton");
			Assert.True(File.Exists(cached));
			Run("send Title/UI/TitleManager OnClickCacheClear");
			Assert.Equal("確認", Label("Popup/Window/Title"));
			Run("tap Popup/Window/OKButton");
			Assert.False(File.Exists(cached));

			Run("send Title/UI/TitleManager OnClickTermsOfService");
			Assert.Equal("利用規約", Label("Title/UI/TermsOfServicePopup/Window/Title"));
			Run("send Title/UI/TitleManager OnClickInquiry");
			Assert.Equal("お問い合わせ", Label("Title/UI/InquiryPopup/Window/Title"));
		}

		[Fact]
		public void UnfinishedQuestIsOfferedAndDecliningDeletesIt()
		{
			SignUpNewPlayer();
			var request = QuestStartHelper.CreateRequest((int)Battle.GameType.Solo, 1, 1, null);
			var requester = new API.Requester();
			var promise = requester.Add(request).Done(res => QuestStartHelper.CreateSoloParameter(request, (API.QuestStartResponse)res));
			requester.Start();
			GameFixture.Wait(promise);
			Assert.True(QuestProgressData.IsExistsProgressData());

			game.Relaunch(true);
			Run("wait 5", "send Title/UI/TitleManager OnStartTap", "wait 5");
			Assert.Equal("中断したクエストがあります。再開しますか？", Label("Popup/Window/Message"));
			Run("tap Popup/Window/CancelButton", "wait 5");

			Assert.False(QuestProgressData.IsExistsProgressData());
			Assert.Equal("MyPageController", GameKit.LocateService.Instance.CurrentControllerName);
		}

		[Fact]
		public void StartWhileTheServerIsDownShowsTheErrorAndRetryWorks()
		{
			var port = game.Server.Port;
			game.Server.Stop();
			try {
				game.Relaunch(false);
				Run("tap Popup/Window/CancelButton", "wait 3");
				Assert.Equal("通信失敗", Label("Popup/Window/Title"));
			} finally {
				game.Server.Start(port);
			}
			Run("tap Popup/Window/OKButton", "wait 1", "tap Popup/Window/OKButton", "wait 5");
			Assert.True(Account.Instance.IsSignUp);
			Assert.True(Active("Title/UI/TitleManager/Start"));
		}
	}
}
