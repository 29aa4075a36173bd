using System.Collections;

using UniRx;

/// <summary>
/// 2回目のチュートリアルクエスト: ガード・待機・スフィア.
/// </summary>
public class TutorialBattle2 : TutorialBattleBase {

  public TutorialBattle2(BattleManager manager) : base(manager) {}

  public override IEnumerator Run() {
    this.DisableButtons();
    InvisibleOverlay.Instance.Show(4);

    yield return WaitWaveStart();

    // ガード: 2つ目のウェーブで、ハルの次に動く敵の攻撃に合わせてタップする.
    yield return WaitWaveStart();
    this.SetUnitInvincible(true);
    yield return this.ShowTutorialMessage(TutorialMessageId.BattleGuard1);

    for(int i = 0; i < LOOP_COUNT; i++){
      var enumerator = this.WaitGuardAsObservable().ToYieldInstruction();
      yield return enumerator;

      if(GuardManager.IsGuardResultSuccess(enumerator.Result) || IsLastLoop(i)){
        break;
      }
      yield return this.ShowTutorialMessage(TutorialMessageId.BattleGuard3);
    }
    yield return this.ShowTutorialMessage(TutorialMessageId.BattleGuard2);

    // 待機: 防御を上げて手番を見送る.
    yield return this.ShowTutorialMessage(TutorialMessageId.BattleWait1);
    yield return this.FocusWaitButton();
    yield return WaitTurnSync();
    this.SetUnitInvincible(false);

    // スフィア: ガードで溜まったスフィアを使う.
    yield return WaitWaveStart();
    yield return this.ShowTutorialMessage(TutorialMessageId.BattleSphere1);
    yield return this.WaitSphereActivateAsObservable().ToYieldInstruction();
    yield return this.ShowTutorialMessage(TutorialMessageId.BattleSphere2);

    this.RecoverHeroHp();

    InvisibleOverlay.Instance.Hide();
    yield break;
  }

}
