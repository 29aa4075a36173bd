using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.BattleTests;
using static Game.Tests.QuestTests;
using static Game.Tests.Ui;
using Program = Player.Program;

namespace Game.Tests
{
	/// <summary>The battle's HUD and the player's commands besides attack and wait: guard and spheres, fever, the pause menu.</summary>
	[Collection("Game")]
	public class BattleHudTests
	{
		const string Footer = "Battle/BattleManager/uiLayer/footer/";

		readonly GameFixture game;

		public BattleHudTests(GameFixture game)
		{
			this.game = game;
		}

		// The heroes wait until the enemy attacks; the guard is tapped a little before the hit (the seed's perfect window is 0.15 s).
		static void WaitAndGuard(float beforeHit)
		{
			var guard = Program.Find(Footer + "guardOverlay").GetComponent<Collider>();
			while (!guard.enabled) {
				Run("tap " + Footer + "turnOverlay/waitButton/button");
			}
			Host.Run(0.27f - beforeHit);
			Run("send " + Footer + "guardOverlay OnPress true", "wait 5");
		}

		[Fact]
		public void GuardsFillSpheresThatTheHeroActivates()
		{
			var battle = StartBattle(game);
			WaitAndGuard(0.27f);
			Assert.Equal(GuardResult.Good, GuardManager.Instance.LatestResult);
			Assert.Equal(new[] { 15 }, battle.SphereStore.Local.SphereList.Select(s => s.Cost));
			for (int i = 0; i < 3; i++) {
				WaitAndGuard(0.1f);
			}
			Assert.Equal(GuardResult.Perfect, GuardManager.Instance.LatestResult);
			var spheres = battle.SphereStore.Local.SphereList;
			Assert.Equal(new[] { 100, 5 }, spheres.Select(s => s.Cost));
			Assert.Equal(SphereType.Charge, spheres[0].Type);

			var turnOverlay = BattleManager.Instance.UILayer.Footer.TurnOverlay;
			turnOverlay.OnExecuteSphereActivate(spheres[1]);
			Run("wait 3");
			Assert.Equal(0, battle.MeasurementStore.SphereUseCount);
			turnOverlay.OnExecuteSphereActivate(spheres[0]);
			Run("wait 3");
			Assert.Equal(1, battle.MeasurementStore.SphereUseCount);
			Assert.Equal(new[] { 5 }, battle.SphereStore.Local.SphereList.Select(s => s.Cost));
			Assert.All(battle.HeroParty.LiveUnits, hero => Assert.Equal(hero.CurrentMaxSp, hero.CurrentSp));
		}

		[Fact]
		public void AFeverQuestPlaysItsFeverOnAFeverBackgroundAndResumesInFever()
		{
			StartNewPlayer(game);
			OpenStage();
			OpenHelpers(1);
			Run("tap " + Helpers + "/FriendSelectItem(Clone)/Friend", "wait 3", "send Title/L2/PartySelect OnQuestStartClick");
			Assert.True(Host.RunUntil(() => Program.Find("Battle/BattleManager/uiLayer/layer4/Fever1") != null, 10));
			Run("wait 5", "tap " + Footer + "turnOverlay/attackButton", "wait 5");
			Assert.Null(Program.Find("Battle/BattleManager/uiLayer/layer4/Fever1"));
			Assert.Equal("Sprites/Background/Battle/1_1", BattleManager.Instance.Battle.Stage.BackgroundAssetPath);

			game.Relaunch(true);
			Run("wait 5", "send Title/UI/TitleManager OnStartTap", "wait 5", "tap Popup/Window/OKButton", "wait 10");
			Assert.Equal(Fever.Mode.Fever, BattleManager.Instance.Battle.QuestProgressData.FeverMode);
			Assert.Equal("Sprites/Background/Battle/1_1", BattleManager.Instance.Battle.Stage.BackgroundAssetPath);
		}

		// As the battle scene holds it: the menu panel's top page is its menu page (a blank scene gives the base page).
		static void MenuPageOfTheScene()
		{
			var panel = BattleManager.Instance.UILayer.BattleMenu;
			typeof(BattlePageController).GetField("topPage", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
				.SetValue(panel, panel.transform.Find("topPage").GetComponent<BattleMenuPage>());
		}

		[Fact]
		public void ThePauseMenuShowsTheBattleAndRetiresToTheStages()
		{
			const string Menu = "Battle/BattleManager/uiLayer/battleMenu/topPage/";
			var battle = StartBattle(game);
			MenuPageOfTheScene();
			Run("tap " + Footer + "turnOverlay/attackButton", "wait 5", "tap Battle/BattleManager/uiLayer/header/menuButton", "wait 1");
			Assert.Equal(0f, Time.timeScale);
			Assert.Equal("森の奥", Label(Menu + "title/stageNameLabel"));
			Assert.Equal("Wave 1/2", Label(Menu + "title/waveNumberLabel"));

			Run("send " + Menu + " OnClickRetire", "wait 1");
			Assert.Equal("バトルを途中でリタイアすると\nこのバトルで獲得した\nゼル、アイテムを入手できませんが、\n本当にリタイアしますか？", Label("Popup/Window/Message"));
			Run("tap Popup/Window/OKButton", "wait 20", "tap Battle/BattleManager/uiLayer/gameOverAnimation", "wait 8");
			Assert.Equal("MyPageController", GameKit.LocateService.Instance.CurrentControllerName);
			Assert.Equal(new[] { "森の奥", "森の入口" }, Labels("Title/L2/StageSelect/StageListAnchor/Tween/Scroll View/grid", "TitleLabel"));
		}

		[Fact]
		public void TheHelpPageOpensFromTheMenuAndBackLeadsToTheBattle()
		{
			StartBattle(game);
			MenuPageOfTheScene();
			Run("tap Battle/BattleManager/uiLayer/header/menuButton", "wait 1");
			var menu = BattleManager.Instance.UILayer.BattleMenu;
			var top = menu.GetComponentInChildren<BattleMenuPage>();
			var help = menu.GetComponentInChildren<BattleHelpPage>(true);
			top.OnClickHelp();
			Run("wait 1");
			Assert.False(top.gameObject.activeSelf);
			Assert.True(help.gameObject.activeSelf);

			help.OnClickBack();
			Run("wait 1");
			Assert.False(help.gameObject.activeSelf);
			Assert.True(top.gameObject.activeSelf);
			top.OnClickBack();
			Run("wait 1");
			Assert.False(menu.gameObject.activeSelf);
			Assert.Equal(1f, Time.timeScale);
		}

		[Fact]
		// ミナ (attack 350 and 45 % more from the leader skills, the first to fill her gauge while the party waits) rains arrows on the slime
		// (300 HP) with 120 % of her attack.
		public void AHeroWithAFullGaugeHitsWithItsSkill()
		{
			var battle = StartBattle(game);
			var slime = battle.MonsterParty.Units[0];
			var skill = Program.Find(Footer + "turnOverlay/skillButton").GetComponent<UIButton>();
			for (int i = 0; i < 20 && !skill.isEnabled; i++) {
				Run("tap " + Footer + "turnOverlay/waitButton/button", "wait 3");
			}
			var archer = battle.HeroParty.Units[1];
			Assert.Equal(archer.CurrentMaxSp, archer.CurrentSp);
			Run("tap " + Footer + "turnOverlay/skillButton", "wait 8");
			Assert.Equal(0, archer.CurrentSp);
			Assert.Equal(300 - 259, slime.CurrentHp);
		}

		// The hard 森の奥 opens with a spider (speed 130) whose fang poisons (ailment 1, for 3 turns, always hitting); poison takes 5 % of
		// the maximum HP at the end of each of the poisoned hero's turns.
		[Fact]
		public void ASpidersFangPoisonsTheHeroItBites()
		{
			StartNewPlayer(game);
			OpenStage();
			OpenHelpers(1);
			Run("tap " + Helpers + "/FriendSelectItem(Clone)/Friend", "wait 3", "send Title/L2/PartySelect OnQuestStartClick", "wait 10");
			var archer = BattleManager.Instance.Battle.HeroParty.Units[1];
			Run("tap " + Footer + "turnOverlay/waitButton/button", "wait 4");
			Assert.Equal(new[] { "1:3" }, archer.AilmentList.Select(a => a.Id + ":" + a.Turn));
			var hp = archer.CurrentHp;
			for (int i = 0; i < 3; i++) {
				Run("tap " + Footer + "turnOverlay/waitButton/button", "wait 4");
			}
			Assert.Equal(new[] { "1:2" }, archer.AilmentList.Select(a => a.Id + ":" + a.Turn));
			Assert.Equal(hp - 50, archer.CurrentHp);
		}
	}
}
