/*
 * Scripts the first tutorial battle as a coroutine that alternates messages, button focus and
 * waits on battle events. It teaches the basic attack, an attack chain, the hero's active skill
 * and a skill chain, each chain lesson letting the player retry from a saved turn order. Units are
 * made invincible during the lessons, and the run ends by forcing the next wave.
 */
using System.Collections;
using System.Collections.Generic;

using UniRx;
using UniLinq;

public class TutorialBattle1 : TutorialBattleBase {

  public TutorialBattle1(BattleManager manager) : base(manager) {}

  public override IEnumerator Run() {
    this.DisableButtons();
    // Buttons stay disabled and the overlay stays up for the whole script; the overlay is hidden
    // only at the end.
    InvisibleOverlay.Instance.Show(4);
    this.Manager.SphereManager.Clear();
    
    yield return WaitWaveStart();

    yield return this.ShowTutorialMessage(TutorialMessageId.BattleAttack1);

    yield return this.FocusAttackButton();

    yield return WaitTurnSync();

    yield return this.ShowTutorialMessage(TutorialMessageId.BattleAttack2);
    yield return this.FocusTurnOrder();
    yield return this.ShowTutorialMessage(TutorialMessageId.BattleAttack3);

    yield return this.FocusAttackButton();

    yield return WaitWaveStart();

    this.TurnManager.Pause(true);
    this.SetUnitInvincible(true);

    yield return this.ShowTutorialMessage(TutorialMessageId.BattleChain1);

    this.TurnManager.SaveTurnOrder();

    // A loop ends on success or on the last of LOOP_COUNT tries; otherwise Fail shows
    // BattleChain3, any other result BattleChain2, and the turn order saved before the loop is
    // restored so the retry starts from the same state.
    for(int i = 0; i < LOOP_COUNT; i++){
      yield return this.FocusAttackButton();
      var enumerator = this.WaitAttackChainAsObservable().ToYieldInstruction();
      yield return enumerator;

      ChainResult result = enumerator.Result;
      if(result == ChainResult.Success){
        break;
      }
      else if(IsLastLoop(i)){
        break;
      }
      else if(result != ChainResult.Fail){
        yield return this.ShowTutorialMessage(TutorialMessageId.BattleChain2);
      }
      else {
        yield return this.ShowTutorialMessage(TutorialMessageId.BattleChain3);
      }

      this.TurnManager.RestoreTurnOrder();
      this.TurnManager.EnterTurnImmediate();
    }

    yield return this.ShowTutorialMessage(TutorialMessageId.BattleChain4);

    // First throws if no turn belongs to HARU_ID; zeroing that unit's wait time and recalculating
    // sets it up for the turn StartNextTurn begins.
    var haruTurn = this.TurnManager.TurnList.First(turn => { return turn.GetUnit().MasterId == HARU_ID; });
    haruTurn.GetUnit().SetWaitTime(0);

    this.TurnManager.RecalculateWaitTime();
    this.TurnManager.StartNextTurn();

    this.SetUnitInvincible(false);
    this.TurnManager.Pause(false);
    
    yield return this.FocusAttackButton();

    yield return WaitWaveStart();

    this.SetUnitInvincible(true);

    yield return this.ShowTutorialMessage(TutorialMessageId.BattleSkill1);
    
    var heroUnit = this.UnitManager.HeroParty.Units[0].Unit;
    heroUnit.ActiveSkill.SetReady();

    UILayer.Footer.TurnOverlay.PrepareSkillButton(heroUnit);
    
    yield return this.FocusSkillButton();
    yield return WaitTurnSync();

    yield return this.ShowTutorialMessage(TutorialMessageId.BattleSkill2);
    
    heroUnit.ActiveSkill.SetReady();

    this.TurnManager.Pause(true);
    this.TurnManager.SaveTurnOrder();

    for(int i = 0; i < LOOP_COUNT; i++){
      // The skill is made ready again on every attempt, so it can be used whatever happened on the
      // previous try.
      heroUnit.ActiveSkill.SetReady();
      yield return this.FocusAttackButton();
      var enumerator = this.WaitSkillChainAsObservable().ToYieldInstruction();
      yield return enumerator;

      ChainResult result = enumerator.Result;
      if(result == ChainResult.Success){
        break;
      }
      else if(IsLastLoop(i)){
        break;
      }
      else if(result != ChainResult.Fail){
        yield return this.ShowTutorialMessage(TutorialMessageId.BattleSkill3);
      }
      else {
        yield return this.ShowTutorialMessage(TutorialMessageId.BattleSkill4);
      }

      this.TurnManager.RestoreTurnOrder();
      this.TurnManager.EnterTurnImmediate();
    }

    this.SetUnitInvincible(false);
    this.TurnManager.Pause(true);

    // Turns are paused first, then the wave is advanced directly rather than by play.
    this.TurnManager.MoveNextWaveForce();

    InvisibleOverlay.Instance.Hide();
    yield break;
  }

}
