using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Program = Player.Program;
using static Game.Tests.Ui;

namespace Game.Tests
{
	/// <summary>Stories and the tutorial, driven from the Player: the story scene, the archive, tutorial stills and tips, the tutorial's steps and battles.</summary>
	[Collection("Game")]
	public class StoryTests
	{
		const string Grid = "Title/L2/StoryLog/Tween/StoryAnimation/Chapter/Scroll View/Grid";
		const string Story = "Title/L4/Story";

		readonly GameFixture game;

		public StoryTests(GameFixture game) => this.game = game;

		// A new player past the tutorial, in the archive from the other menu, down the list items named (chapter type, chapter, area).
		void OpenArchive(params int[] items)
		{
			game.StartNewPlayer();
			Run("send Title/Game OnMenuTap", "wait 3", "send Title/L2/OtherMenu OnStoryTap", "wait 5");
			foreach (var item in items) {
				Run("tap " + Grid + "/" + item, "wait 2");
			}
		}

		[Fact]
		public void StoryPlaysParagraphsWithNextBackAndSkip()
		{
			OpenArchive(1, 1, 1);
			Run("tap " + Grid + "/1/button", "wait 3");
			Assert.Equal("ここは王都ブラヴォニア。", Label(Story + "/Window/Black/Label"));

			Run("tap " + Story, "wait 1");
			Assert.Equal("今日から君も騎士団の一員だ。", Label(Story + "/Window/Wood/Label"));
			Assert.Equal("ハル", Label(Story + "/Character/Left/Name/Label"));
			Assert.True(Active(Story + "/Character/Left/Emotion/Exclamation"));

			// A new scene comes in behind the wipe; a tap during the wipe does nothing.
			Run("tap " + Story, "tap " + Story, "wait 2");
			Assert.Equal("さあ、出発しよう！", Label(Story + "/Window/Wood/Label"));
			Assert.EndsWith("待ってよ！", Label(Story + "/Character/Balloon/Label"));

			Run("send " + Story + " OnBackTap");
			Assert.Equal("今日から君も騎士団の一員だ。", Label(Story + "/Window/Wood/Label"));

			Run("tap " + Story, "wait 2", "tap " + Story, "wait 1");
			Assert.False(Active(Story));
			Assert.Equal("「最初の戦いのあと」を続けて読みますか？", Label("Popup/Window/Message"));
			Run("tap Popup/Window/OKButton", "wait 3");
			Assert.Equal("なんとか勝てたね。", Label(Story + "/Window/Wood/Label"));
			Run("send " + Story + " OnSkipTap", "wait 1");
			Assert.False(Active(Story));
			Assert.Equal("「王の頼み」を続けて読みますか？", Label("Popup/Window/Message"));
		}

		[Fact]
		public void ArchivedStoriesAreUnlockedWithItemsAndAShortageIsRefused()
		{
			OpenArchive(2, 11, 11);
			Assert.Equal("ストーリー一覧", Label("Title/L3/SubHeaderPanel/SubHeader/Label"));
			Assert.Equal("× 2", Label(Grid + "/6/countLabel"));
			Assert.Equal("× 1", Label(Grid + "/5/countLabel"));

			Run("tap " + Grid + "/6/button", "wait 1");
			Assert.Equal("記憶の鍵が不足しています。\n所持数 1\n必要数 2", Label("Popup/Window/Message"));
			Run("tap Popup/Window/OKButton", "tap " + Grid + "/5/button", "wait 1");
			Assert.Equal("記憶の鍵を1個使ってストーリーを解放します。\n\nよろしいですか？\n所持数 1", Label("Popup/Window/Message"));
			Run("tap Popup/Window/OKButton", "wait 3");

			Assert.Equal("今日はお休み！", Label(Story + "/Window/Wood/Label"));
			Assert.False(Active(Grid + "/5/lockSprite"));
			Assert.True(Active(Grid + "/6/lockSprite"));
			Assert.Equal(0, UserService.Instance.GetItemCount(ItemType.UnlockStoryItem, 1));

			// The next story in the list is still locked: it is not offered to read on.
			Run("tap " + Story, "wait 1");
			Assert.False(Active(Story));
			Assert.False(Active("Popup/Window"));
		}

		[Fact]
		public void ArchiveListsEachReleasedChapterOnceWithItsPrefix()
		{
			OpenArchive(1);
			Assert.Equal(new[] { "1" }, Names(Grid));
			Assert.Equal("序章 旅立ち", Label(Grid + "/1/Title"));
		}

		[Fact]
		public void IndividualTutorialShowsItsStillAndMessagesOnce()
		{
			const string Window = "Title/MessageWindow/Window(Clone)";
			game.StartNewPlayer();
			Run("send Title/Game OnRealmTap", "wait 3");
			Assert.True(Active("Title/MessageWindow/stillSprite"));
			Assert.False(Active(Window));

			Run("send Title/MessageWindow OnTap", "wait 1");
			Assert.False(Active("Title/MessageWindow/stillSprite"));
			Assert.Equal("ミナ", Label(Window + "/speakerLabel"));
			Assert.Equal("レルムでは仲間と一緒に戦えるよ。", Label(Window + "/messageLabel"));
			// The first tap while the text is being typed only finishes it.
			Run("send Title/MessageWindow OnTap", "send Title/MessageWindow OnTap", "wait 1");
			Assert.Equal("まずはレルムを選んでね。", Label(Window + "/messageLabel"));
			Run("send Title/MessageWindow OnTap", "wait 1");
			Assert.Null(Program.Find(Window));
			Assert.True(IndividualTutorialData.IsAchieved(IndividualTutorialData.HashKey.RealmTutorial1));

			Run("send Title/Game OnHomeTap", "wait 3", "send Title/Game OnRealmTap", "wait 3");
			Assert.False(Active("Title/MessageWindow/stillSprite"));
			Assert.Null(Program.Find(Window));
		}

		[Fact]
		public void LoadingWithTipsShowsTheServersTipsInTurn()
		{
			const string Tips = "LoadingManager/TipsLoading(Clone)";
			game.StartNewPlayer();
			var titles = new string[4];
			for (var i = 0; i < titles.Length; i++) {
				LoadingManager.Instance.Show(LoadingType.Tips);
				Run("wait 0.1");
				titles[i] = Label(Tips + "/title");
				LoadingManager.Instance.Hide();
				Run("wait 0.1");
				Assert.False(Active(Tips));
			}
			Assert.Equal(new[] { "スタミナ", "パーティ", "ストーリー", "スタミナ" }, titles);
		}

		// Signs a new player up at the tutorial's first step (the fixture's players start past it).
		void SignUpIntoTheTutorial()
		{
			game.Server.State.Seed.NewPlayer.TutorialStep = (int)TutorialStep.Init;
			try {
				game.Relaunch(false);
				Run("tap Popup/Window/CancelButton", "wait 5");
			} finally {
				game.Server.State.Seed.NewPlayer.TutorialStep = (int)TutorialStep.Finished;
			}
		}

		// A tutorial player whose server has kept the step given, started anew.
		void ResumeTheTutorialAt(TutorialStep step)
		{
			SignUpIntoTheTutorial();
			ServerPlayer.TutorialStep = (int)step;
			game.Relaunch(true);
			Run("wait 5", "send Title/UI/TitleManager OnStartTap", "wait 5");
		}

		GameServer.Player ServerPlayer => game.Server.State.FindClient(Account.Instance.Id).Player;

		[Fact]
		public void NewPlayerDownloadsNamesAndAfterARestartChoosesARealm()
		{
			const string Name = "Title/L2/PlayerNameInputPanel/PopUp";
			SignUpIntoTheTutorial();
			Run("send Title/UI/TitleManager OnStartTap", "wait 5");
			Assert.Equal("RegistController", GameKit.LocateService.Instance.CurrentControllerName);
			Assert.Equal("利用規約", Label("Title/UI/TermsOfServicePopup/Window/Title"));
			Run("tap Title/UI/TermsOfServicePopup/Window/AgreeButton", "wait 3");

			Run("send " + Name + "/PlayerName/Text set_value \u3000", "tap " + Name + "/OK", "wait 1");
			Assert.Equal("プレイヤー名を入力してください", Label("Popup/Window/Message"));
			Run("tap Popup/Window/OKButton", "send " + Name + "/PlayerName/Text set_value ハルト", "tap " + Name + "/OK", "wait 3");
			Assert.Equal("ハルト", ServerPlayer.Name);
			Assert.Equal((int)TutorialStep.SelectRealm, ServerPlayer.TutorialStep);

			game.Relaunch(true);
			Run("wait 5", "send Title/UI/TitleManager OnStartTap", "wait 5");
			Assert.Equal("ヒューマレルムに所属しますか？", Label("Title/L2/TutorialRealmSelectPanel/RealmSelect/Information"));
			Run("send Title/L2/TutorialRealmSelectPanel OnExecuteButtonClick", "wait 1");
			Assert.Equal("ヒューマレルムに所属します。\nよろしいですか？", Label("Popup/Window/Message"));
			Run("tap Popup/Window/OKButton", "wait 5");
			Assert.Equal(1, ServerPlayer.RealmId);
			// Past the introduction movie, the first tutorial battle is next.
			Assert.Equal((int)TutorialStep.Quest1, ServerPlayer.TutorialStep);
		}

		[Fact]
		public void AfterTheFirstBattleStoriesAndGuidesLeadToTheSecondQuest()
		{
			ResumeTheTutorialAt(TutorialStep.Story1);
			Assert.Equal("なんとか勝てたね。", Label(Story + "/Window/Wood/Label"));
			Run("tap " + Story, "wait 2", "tap " + Story, "wait 5");
			Assert.Equal("騎士たちよ、国を頼む。", Label(Story + "/Window/Wood/Label"));
			Assert.Equal((int)TutorialStep.Story2, ServerPlayer.TutorialStep);
			Run("tap " + Story, "wait 2", "tap " + Story, "wait 5");

			// My page, area and stage: the guide's messages, then a tap where its arrow points (null).
			foreach (var message in new[] { "ここがマイページだよ。", "クエストに出発しよう！", null, "行きたいエリアを選んでね。", null, "ステージを選んでね。", null }) {
				if (message == null) {
					UICamera.lastWorldPosition = Program.Find("Title/CommonUI/TutorialArrow(Clone)").GetComponent<TutorialGuide>().bindTransform.position;
					Run("send Title/CommonUI/TutorialArrow(Clone) OnTap", "wait 5");
					continue;
				}
				Assert.Equal(message, Label("Title/MessageWindow/Window(Clone)/messageLabel"));
				Run("send Title/MessageWindow OnTap", "send Title/MessageWindow OnTap", "wait 1");
			}
			Assert.Equal((int)TutorialStep.Quest2, ServerPlayer.TutorialStep);
			Assert.Equal(15, ServerPlayer.Stamina);

			// The quest's stage has a story: it plays first, then the battle.
			Assert.Equal("StoryController", GameKit.LocateService.Instance.CurrentControllerName);
			Assert.Equal("森が騒がしい……。", Label(Story + "/Window/Wood/Label"));
			Run("tap " + Story, "wait 1", "tap " + Story, "wait 3");
			Assert.Equal("BattleController", GameKit.LocateService.Instance.CurrentControllerName);
		}

		[Fact]
		public void TheEndingTalkFinishesTheTutorial()
		{
			ResumeTheTutorialAt(TutorialStep.EndingTalk);
			Assert.Equal("これで君も一人前の騎士だ！", Label("Title/MessageWindow/Window(Clone)/messageLabel"));
			Run("send Title/MessageWindow OnTap", "send Title/MessageWindow OnTap", "wait 3");
			Assert.Equal((int)TutorialStep.Finished, ServerPlayer.TutorialStep);
			Assert.False(TutorialService.Instance.IsTutorial());
		}

		const string Message = "Title/MessageWindow/Window(Clone)/messageLabel";
		const string Arrow = "Title/CommonUI/TutorialArrow(Clone)";
		const string Result = "Title/L2/NewQuestResultPanel";

		static string Controller => GameKit.LocateService.Instance.CurrentControllerName;

		// Plays a tutorial battle as a player follows its guide: reads and closes each message, taps where the arrow points,
		// attacks when a hero waits and the battle lets the player act freely; then taps the clear. Gives the messages read.
		static List<string> PlayGuidedBattle(bool freeAttacks)
		{
			var messages = new List<string>();
			for (var i = 0; i < 300 && Controller == "BattleController"; i++) {
				var clear = new[] { "Title/L4/questClear(Clone)", "Title/Battle/L4/questClear(Clone)", "Battle/L4/questClear(Clone)" }.FirstOrDefault(path => Program.Find(path) != null);
				var guide = Program.Find(Arrow)?.GetComponent<TutorialGuide>();
				if (clear != null) {
					Run("tap " + clear, "wait 10");
				} else if (Program.Find(Message) != null) {
					Run("wait 1");
					var text = Label(Message);
					if (messages.Count > 0 && text.StartsWith(messages[messages.Count - 1])) {
						messages.RemoveAt(messages.Count - 1);
					}
					messages.Add(text);
					Run("send Title/MessageWindow OnTap", "wait 0.5");
				} else if (guide != null && guide.bindTransform != null) {
					TapGuide(guide);
				} else {
					Run(freeAttacks ? "tap Battle/BattleManager/uiLayer/footer/turnOverlay/attackButton" : "wait 1", "wait 3");
				}
			}
			return messages;
		}

		// A tap where the guide's arrow points.
		static void TapGuide(TutorialGuide guide)
		{
			if (guide != null && guide.bindTransform != null) {
				UICamera.lastWorldPosition = guide.bindTransform.position;
				Run("send " + Arrow + " OnTap");
			}
			Run("wait 2");
		}

		[Fact]
		public void SignUpPlaysBothGuidedBattlesToTheMyPage()
		{
			const string Name = "Title/L2/PlayerNameInputPanel/PopUp";
			SignUpIntoTheTutorial();
			Run("send Title/UI/TitleManager OnStartTap", "wait 5", "tap Title/UI/TermsOfServicePopup/Window/AgreeButton", "wait 3",
				"send " + Name + "/PlayerName/Text set_value ハルト", "tap " + Name + "/OK", "wait 3",
				"send Title/L2/TutorialRealmSelectPanel OnExecuteButtonClick", "wait 1", "tap Popup/Window/OKButton", "wait 10");
			Assert.Equal("BattleController", Controller);
			Assert.Equal(2, BattleManager.Instance.Battle.HeroParty.AssignedUnits.Count);

			// Attack, attack chain and skill chain; the battle's end saves the next step and its story plays.
			var first = PlayGuidedBattle(false);
			Assert.Equal(new[] { "敵が現れた！攻撃ボタンで攻撃しよう。", "上に並んでいるのが行動の順番だよ。", "次は仲間の番だ。攻撃しよう！", "タイミングよくタップすると連撃になるよ。" }, first.GetRange(0, 4));
			Assert.Contains("連撃成功！とどめを刺そう。", first);
			Assert.Equal("スキルでも連撃できるよ。", first[first.IndexOf("スキルを使ってみよう。") + 1]);
			Assert.Equal((int)TutorialStep.Story1, ServerPlayer.TutorialStep);
			Assert.Equal("なんとか勝てたね。", Label(Story + "/Window/Wood/Label"));

			// Stories, the my page's guide to the first stage, its story, then the second battle: guard, wait and sphere.
			Run("tap " + Story, "wait 2", "tap " + Story, "wait 5", "tap " + Story, "wait 2", "tap " + Story, "wait 5");
			for (var i = 0; i < 20 && Controller == "MyPageController"; i++) {
				if (Program.Find(Message) != null) {
					Run("send Title/MessageWindow OnTap", "send Title/MessageWindow OnTap", "wait 1");
				} else {
					TapGuide(Program.Find(Arrow)?.GetComponent<TutorialGuide>());
				}
			}
			Run("tap " + Story, "wait 1", "tap " + Story, "wait 5");
			Assert.Equal("BattleController", Controller);
			var second = PlayGuidedBattle(true);
			Assert.Contains("敵の攻撃に合わせてタップするとガードできるよ。", second);
			Assert.Contains("待機すると防御を上げて順番を見送れるよ。", second);
			Assert.Contains("溜まったスフィアを使ってみよう。", second);

			// The result, the ending talk, and the my page past the tutorial.
			Assert.Equal("森の入口", Label(Result + "/QuestResult/Result/QuestTitle"));
			Run("send " + Result + " OnPress true", "wait 3", "send " + Result + " OnPress true", "wait 3", "tap Title/L5/MultiFriendPopup/okButton", "wait 3",
				"tap " + Result + "/QuestResult/Button/EndButton", "wait 5");
			Assert.Equal("これで君も一人前の騎士だ！", Label(Message));
			Run("send Title/MessageWindow OnTap", "send Title/MessageWindow OnTap", "wait 5");
			Assert.Equal((int)TutorialStep.Finished, ServerPlayer.TutorialStep);
			Assert.False(TutorialService.Instance.IsTutorial());
			Assert.True(Program.Find("Title/L2/MyPage").activeInHierarchy);
		}

		[Fact]
		public void ARestartAtTheFirstQuestResumesItsBattle()
		{
			ResumeTheTutorialAt(TutorialStep.Quest1);
			Assert.Equal("BattleController", Controller);
			Assert.Equal("敵が現れた！攻撃ボタンで攻撃しよう。", Label(Message));
			Assert.Equal(TutorialBattleBase.HARU_ID, BattleManager.Instance.Battle.HeroParty.AssignedUnits[0].MasterId);
		}

		static string[] Names(string path)
		{
			var t = Program.Find(path).transform;
			var names = new string[t.childCount];
			for (var i = 0; i < t.childCount; i++) {
				names[i] = t.GetChild(i).name;
			}
			return names;
		}
	}
}
