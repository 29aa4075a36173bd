using System.Linq;
using Xunit;
using static Game.Tests.QuestTests;
using Program = Player.Program;
using static Game.Tests.Ui;

namespace Game.Tests
{
	/// <summary>The battle of a quest and its result, from the party select back to the stages.</summary>
	[Collection("Game")]
	public class BattleTests
	{
		const string Result = "Title/L2/NewQuestResultPanel/QuestResult/";

		readonly GameFixture game;

		public BattleTests(GameFixture game)
		{
			this.game = game;
		}

		[Fact]
		public void AutoPlaysTheQuestToItsResultWithCoinsRankUpDropHelperScoreAndBonuses()
		{
			StartNewPlayer(game);
			var books = UserService.Instance.GetItemCount(ItemType.UnitCompositeMaterial, 1);
			OpenStage();
			OpenHelpers(0);
			Run("tap " + Helpers + "/FriendSelectItem(Clone)/Friend", "wait 3", "send Title/L2/PartySelect OnQuestStartClick", "wait 8");
			Assert.Equal("1/2", Label("Battle/BattleManager/uiLayer/header/waveNumberLabel"));

			Run("tap Battle/BattleManager/uiLayer/header/autoButton/button", "wait 90");
			Assert.Equal("2/2", Label("Battle/BattleManager/uiLayer/header/waveNumberLabel"));
			Assert.Equal("55", Label("Battle/BattleManager/uiLayer/header/coinCounter/label"));
			Assert.Equal("1", Label("Battle/BattleManager/uiLayer/header/boxCounter/label"));
			Run("tap Battle/L4/questClear(Clone)", "wait 10");
			Assert.Equal("MyPageController", GameKit.LocateService.Instance.CurrentControllerName);
			Assert.Equal("森の奥", Label(Result + "Result/QuestTitle"));
			Assert.Equal("80", Label(Result + "Result/Reward/Number"));
			Assert.Equal("55", Label(Result + "Result/EnemyDrop/Number"));
			var coin = int.Parse(Label(Result + "Result/Zeru/Number"));

			Assert.Equal("Rank1→[00FF00]2", Label("Title/L5/rankUpPrefab(Clone)/Text/Rank"));
			Run("send Title/L2/NewQuestResultPanel OnPress true", "wait 3", "send Title/L2/NewQuestResultPanel OnPress true", "wait 3");
			Assert.Equal("x1", Label(Result + "Item/Grid/DropItemPart(Clone)/countLabel"));
			// The boss's unit, new to the player, on the art page, which waits for a touch.
			Run("send Title/L2/NewQuestResultPanel OnPress true", "wait 3");
			var art = Program.Find(Result + "Art/1").GetComponent<DropArtPart>();
			Assert.Equal(new object[] { "1301", "x1", true }, new object[] { art.artSprite.sprite.name, art.countLabel.text, art.newSprite.gameObject.activeSelf });
			Run("touch", "wait 3");
			Assert.Equal("アリス", Label("Title/L5/MultiFriendPopup/grid/friendItemPrefab(Clone)/userNameLabel"));
			Run("tap Title/L5/MultiFriendPopup/okButton", "wait 3");
			// The score (damage, at least the enemies' 900 HP, and 100 a combo) passes the stage's 1,000pt bonus of 1,000 zeru.
			var score = int.Parse(Label("Title/L5/QuestScorePopup/totalPointLabel").TrimEnd('t', 'p'), System.Globalization.NumberStyles.AllowThousands);
			Assert.InRange(score, 1000, 4999);
			Assert.Equal("ゼル×1000", Label("Title/L5/QuestScorePopup/bonusAnimationPrefab(Clone)/PopUp/GetItem/ItemName"));
			Run("tap Title/L5/QuestScorePopup/okButton", "wait 3", "tap " + Result + "Button/EndButton", "wait 5");

			Assert.Equal("2", Label("Title/Game/headerObject/Rank/Number"));
			Assert.Equal((1000 + coin + 500 + 1000).ToString("N0"), Label("Title/Game/headerObject/RightBG/Mira"));
			Assert.Equal(score, UserService.Instance.StageMap[2].BestScore);
			Assert.Equal("達成率 50%", Label("Title/L2/StageSelect/AreaInformationAnchor/achievementLabel"));
			Assert.Equal("60", Label("Title/Game/headerObject/RightBG/LunaStone"));
			Assert.Equal(books + 1, UserService.Instance.GetItemCount(ItemType.UnitCompositeMaterial, 1));
			Run("send Title/Game OnUnitTap", "wait 3", "send Title/L2/UnitCategory OnUnitListClick", "wait 3");
			Assert.Equal("7/100", Label("Title/L2/UnitList/countLabel"));
			Assert.Contains(Program.Find("Title/L2/UnitList/grid").GetComponentsInChildren<UnitListItem>(), i => i.unit.Master.Name == "槍使いエド");
		}

		// The first battle of a new player: the leader (1200 HP, speed 100) against a slime (300 HP, speed 80), with アリス's セシリア as the
		// helper (聖女の慈愛: heals on fire allies 30 % more while she lives).
		internal static Battle StartBattle(GameFixture game)
		{
			StartNewPlayer(game);
			OpenStage();
			OpenHelpers(0);
			Run("tap " + Helpers + "/FriendSelectItem(Clone)/Friend", "wait 3", "send Title/L2/PartySelect OnQuestStartClick", "wait 8");
			return BattleManager.Instance.Battle;
		}

		static BattleParamKeyMap Param(params object[] pairs)
		{
			var map = new System.Collections.Generic.Dictionary<string, object>();
			for (int i = 0; i < pairs.Length; i += 2) {
				map[((int)(BattleParamKey)pairs[i]).ToString()] = pairs[i + 1];
			}
			return new BattleParamKeyMap(map);
		}

		[Fact]
		public void FixedAndMaxHpDamageHealAndWaitFollowTheRules()
		{
			var battle = StartBattle(game);
			var leader = battle.HeroParty.Units[0];
			var slime = battle.MonsterParty.Units[0];
			Assert.Equal(300, slime.CurrentMaxHp);

			Assert.Equal(50, BattleUtil.ComputeFixedDamage(leader, slime, Param(BattleParamKey.DmgFixedValue, 50), null).Amount);
			Assert.Equal(75, BattleUtil.ComputeDamagePerTargetMax(leader, slime, Param(BattleParamKey.DmgPerTargetMax, 0.25f), null).Amount);
			Assert.Equal(60, BattleUtil.ComputeDamagePerTargetMax(leader, slime, Param(BattleParamKey.DmgPerTargetMax, 0.25f, BattleParamKey.DmgLimit, 60), null).Amount);
			Assert.Equal(156, BattleUtil.ComputeHealPerMaxAmount(leader, 0.1f));
			Assert.Equal(1, BattleUtil.ComputeHealPerMaxAmount(slime, 0f));
			Assert.Equal(5000, BattleUtil.ComputeQuickActionWaitTime(leader));
			Assert.Equal(6000, BattleUtil.ComputeQuickActionWaitTime(slime));
		}

		[Fact]
		public void AFallenPartyCarriesOnForStonesAndGivingUpEndsTheQuest()
		{
			StartNewPlayer(game);
			Run("send Title/Game OnQuestTap", "wait 3", "tap Title/L2/MainStoryChapterAreaSelect/AreaAnchor/Tween/Chapter1/Areas/2/button", "wait 3",
				"tap Title/L2/StageSelect/StageListAnchor/Tween/Scroll View/grid/QuestListItem(Clone)/Quest", "wait 3");
			OpenHelpers(0);
			Run("tap " + Helpers + "/FriendSelectItem(Clone)/Friend", "wait 3", "send Title/L2/PartySelect OnQuestStartClick", "wait 8",
				"tap Battle/BattleManager/uiLayer/header/autoButton/button", "wait 200");
			Assert.Equal("ルナストーンを5個使用して\n回復しますか？\n(現在の所持個数50個)", Label("Popup/Window/Message"));

			Run("tap Popup/Window/OKButton", "wait 5");
			Assert.Equal(45, UserService.Instance.Player.Wallet.Count);
			Assert.Equal("1200", Label("Title/UnitManager/Hero/1/unitNav/hpGauge/label"));

			Run("tap Battle/BattleManager/uiLayer/header/autoButton/button", "wait 200", "tap Popup/Window/CancelButton", "wait 20",
				"tap Battle/BattleManager/uiLayer/gameOverAnimation", "wait 8");
			Assert.Equal("MyPageController", GameKit.LocateService.Instance.CurrentControllerName);
			Assert.Equal(new[] { "湖畔" }, Labels("Title/L2/StageSelect/StageListAnchor/Tween/Scroll View/grid", "TitleLabel"));
		}

		[Fact]
		public void ChainsLastWhileEveryActionChainsAndCombosFeedTheMeasurement()
		{
			var battle = StartBattle(game);
			var leader = battle.HeroParty.Units[0];
			var combo = battle.ComboStore;
			combo.ClearChain();
			Assert.False(combo.IsChainable);

			combo.IncrementChain(leader, true);
			combo.IncrementChain(leader, true);
			Assert.Equal(1, combo.ChainCount);
			Assert.True(combo.IsChainable);
			combo.IncrementChain(leader, false);
			Assert.False(combo.IsChainable);

			combo.ClearCombo();
			combo.IncrementCombo(3);
			combo.IncrementCombo();
			Assert.Equal(4, combo.ComboCount);
			Assert.True(battle.MeasurementStore.MaxComboCount >= 4);
		}

		[Fact]
		public void APassiveAttackUpOfTheCommonTimingRaisesTheAttackFromTheBattleStart()
		{
			var battle = StartBattle(game);
			var leader = battle.HeroParty.Units[0];
			Assert.Equal(495f, leader.CurrentAttack);
			Assert.Equal(507.5f, battle.HeroParty.Units[1].CurrentAttack);
		}

		// The leader's 剣士の構え reaches the whole party; the helper セシリア's 聖女の祈り only the allies of realm 1, which she is not.
		[Fact]
		public void ALeaderSkillReachesTheUnitsItsTargetTypeSelectsAndNotTheOthers()
		{
			var battle = StartBattle(game);
			var skills = battle.HeroParty.AssignedUnits.Select(unit => string.Join(",", unit.CommonStatusEffect.StatusEffectList.Select(e => e.Name)));
			Assert.Equal(new[] { "剣士の心得 Lv1,剣士の構え,聖女の祈り", "剣士の構え,聖女の祈り", "剣士の構え,聖女の祈り", "剣士の構え" }, skills);
			Assert.Equal(1950f, battle.HeroParty.Companion.CurrentAttack);
		}

		static Ailment Effect(int id, int turn)
		{
			return Ailment.Create(id, Param(BattleParamKey.Turn, turn));
		}

		[Fact]
		public void AilmentsOverrideTheirSeriesBuffsStackToThreeAndTheOppositeDebuffCancelsOne()
		{
			StartBattle(game);
			var effects = new System.Collections.Generic.List<Ailment>();
			effects.Merge(Effect(1, 3));
			effects.Merge(Effect(1, 5));
			Assert.Single(effects);
			Assert.Equal(5, effects[0].Turn);

			for (int i = 0; i < 4; i++) {
				effects.Merge(Effect(10, 3));
			}
			Assert.Equal(3, effects.WhereBySeries(AilmentSeries.BuffAttack).Count());

			effects.Merge(Effect(16, 2));
			Assert.Equal(2, effects.WhereBySeries(AilmentSeries.BuffAttack).Count());
			Assert.Empty(effects.WhereBySeries(AilmentSeries.DebuffAttack));
		}

		[Fact]
		public void SpeedAndAutoButtonsSetTheBattleTimer()
		{
			var battle = StartBattle(game);
			Assert.False(battle.Timer.IsHighSpeed);
			Run("tap Battle/BattleManager/uiLayer/header/speedButton/button", "wait 1");
			Assert.True(battle.Timer.IsHighSpeed);
			Run("tap Battle/BattleManager/uiLayer/header/speedButton/button", "tap Battle/BattleManager/uiLayer/header/autoButton/button", "wait 1");
			Assert.False(battle.Timer.IsHighSpeed);
			Assert.True(battle.Timer.IsAuto);
			Assert.False(Program.Find("Battle/BattleManager/uiLayer/footer/turnOverlay/attackButton").GetComponent<UIButton>().isEnabled);
		}
	}
}
