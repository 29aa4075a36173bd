/*
 * Drives a monster unit in battle. It shows or hides an angry effect as SP changes, and it runs an
 * enemy action as a coroutine. The coroutine locks every unit and then takes each action in the
 * command in turn: it prepares the guard overlay, plays either a timed damage sequence or an
 * approach, attack motion and return, and waits for the guard sequence to end. After the last
 * action it applies post damages, unlocks the units and signals exit. ComboCount tracks how many
 * damage frames of the current action have fired, and the guard overlay judges each hit.
 */
using System;
using UnityEngine;
using UniRx;
using System.Collections;
using Promises;
using System.Linq;

public class MonsterActor : UnitActorGeneric<BattleMonsterUnit>
{
    public GuardOverlay GuardOverlay { get { return UILayer.Footer.GuardOverlay; } }

    public override void OnPrepare ()
    {
        // The effect is re-evaluated on each SP change and shown only while the unit is both alive
        // and angry. The subscription ends with this component through AddTo.
        CastUnit.OnChangeSpAsObservable()
            .Subscribe(spValue => {
            if (CastUnit.IsLive && CastUnit.IsAngry)
            {
                Marker.ShowAngryEffect();
            }
            else
            {
                Marker.HideAngryEffect();
            }
        })
            .AddTo(this);
    }

    public override void OnExecuteEnemyAction(EnemyActionCommand command)
    {
        StartCoroutine(ExecuteEnemyActionCoroutine(command));
    }

    private IEnumerator ExecuteEnemyActionCoroutine(EnemyActionCommand command)
    {
        Unit.Status = global::Unit.State.Doing;

        // Every unit's lock is incremented here and decremented once after all actions; the two
        // calls must stay paired or units remain locked.
        Battle.UnitStore.Units.ForEach(u => u.IncrementLock());
        UnitManager.HideMarker();
        Animation.ClearOverlayColor();

        onActionEnter.OnNext(command);
        if (command.IsSpecial)
        {
            // スキル名テキスト表示
            UILayer.Header.SkillNameLabel.Show(command.EnemyAction.Name);
        }

        for (var actionIndex = 0; actionIndex < command.EnemyAction.ActionCount; actionIndex++)
        {
            // ComboCount counts damage frames already delivered for the current action, so it
            // restarts at zero for each action.
            ComboCount = 0;
            var currentAction = command.ActionList[actionIndex];
            // PrepareGuard returns an observable for the guard sequence's last frame; it is
            // awaited after the attack, so TeardownGuard runs only after every hit of this action.
            var onLastFrame = GuardOverlay.PrepareGuard(this, currentAction.DamageFrameList);
            // The motion id "self" plays no attack motion: all damage frames are delivered on a
            // timer, starting from index 0.
            if (command.EnemyAction.MotionId == "self")
            {
                yield return ExecuteOutOfFrameDamageCoroutine(command, actionIndex, 0);
            }
            else
            {
                // ダメージフレームに従って攻撃シークエンス再生
                yield return ExecuteNormalActionAsObservable(command, actionIndex).ToYieldInstruction();
            }

            // ガードカットインの終了を待つ
            yield return onLastFrame.ToYieldInstruction();
            GuardOverlay.TeardownGuard(this);
        }

        // Post damages run only after every action in the list has finished.
        command.ExecutePostDamages();

        Battle.UnitStore.Units.ForEach(u => u.DecrementLock());
        ComboCount = 0;
        Marker.ShowAll();
        Animation.Idle();
        UILayer.Header.SkillNameLabel.Hide();

        command.Exit();
        onActionExit.OnNext(command);
    }

    /// <summary>
    /// Builds a sprite-animation callback that blinks the monster white once when the given frame
    /// is reached; the caller tears the observer down when the first hit arrives.
    /// </summary>
    public SsCallbackObserver PrepareEnemyAttackGuide(int guideFrame)
    {
        var observer = new SsCallbackObserver();
        var callback = new SsCallback(guideFrame, () =>
        {
            Animation.BlinkObservable(
                0f,
                1,
                Color.white
            )
            .Subscribe();
        });
        observer.Add(callback);
        observer.Prepare(Animation.SsPartsRoot);
        return observer;
    }

    /// <summary>
    /// Wraps the promise chain of approach, attack motion, leftover damage and return into an
    /// observable, so the coroutine can yield on it.
    /// </summary>
    private IObservable<UniRx.Unit> ExecuteNormalActionAsObservable(EnemyActionCommand command, int actionIndex)
    {
        return Observable.Create<UniRx.Unit>(observer =>
        {
            var currentAction = command.ActionList[actionIndex];
            // 相手に近づくコルーチン
            ComeClose(command.ActionRange, command.ActionReach, currentAction)
                .ThenAlways(() =>
                {
                    // 攻撃モーションの前に敵側の攻撃ガイドを実行
                    SsCallbackObserver enemyAttackGuideObserver = null;
                    if (Unit.WillEnemyAttackGuideShow)
                    {
                        // The guide blink starts four frames before the first hit frame; for
                        // example, a first hit at frame 20 gives frame 16.
                        var guideFrame = Animation.AttackFrameData.FirstHitFrame - 4;
                        enemyAttackGuideObserver = PrepareEnemyAttackGuide(guideFrame);
                    }

                    // 攻撃モーション
                    return Animation.PlayOnetime(
                                        command.EnemyAction.MotionId,
                                        data =>
                    {
                        if (enemyAttackGuideObserver != null)
                        {
                            enemyAttackGuideObserver.Teardown();
                        }

                        // スロー中、ダメージフレームに到達していたら、実ダメを行う
                        if (ComboCount < currentAction.DamageFrameList.Count)
                        {
                            // Each hit callback consumes the next damage frame in order, and the
                            // guard overlay judges that frame before the damage request.
                            var damageFrame = currentAction.DamageFrameList[ComboCount];
                            var guardResult = GuardOverlay.CheckGuardResult(damageFrame);
                            HeadQuarter.DamageRequest(this, guardResult);
                        }
                        else
                        {
                            Debug.LogError(string.Format("Hit frame is out of range: {0}", Unit.MasterId));
                        }
                        // The increment also happens on the error path, so ComboCount can exceed
                        // the frame count; the next step treats that as all frames delivered.
                        ++ComboCount;
                    }
                                    );
                })
            .ThenAlways(() =>
                {
                    // スロー後、モーション終了までに、ダメージフレームに到達していなかったらループして待つ
                    var deferred = new Deferred();
                    // If the motion delivered fewer hits than there are damage frames, the rest
                    // are delivered on a timer from ComboCount onward; for example, 3 frames and 2
                    // hits resume at index 2.
                    if (ComboCount >= currentAction.DamageFrameList.Count)
                    {
                        return deferred.Resolve();
                    }
                    Observable.FromCoroutine(() =>
                        {
                            return ExecuteOutOfFrameDamageCoroutine(command, actionIndex, ComboCount);
                        }
                    )
                            .Subscribe(_ =>
                        {
                            deferred.Resolve();
                        })
                            .AddTo(this);
                    return deferred;
                })
            .ThenAlways(() =>
                {
                    // 相手から戻ってくるコルーチン
                    return actionIndex < command.ActionList.Count - 1 ? new Deferred().Resolve() : ComeBack(Unit.AttackRange);
                })
            .Always(() =>
                {
                    // Only the last action walks back; earlier actions resolve at once, so the
                    // monster stays close for the next one. The observable then emits once and
                    // completes.
                    observer.OnNext(UniRx.Unit.Default);
                    observer.OnCompleted();
                }
                );

            // Disposing the subscription cancels nothing; the promise chain runs to its end
            // regardless.
            return Disposable.Empty;
        }
        );
    }

    // 全ダメージプールを消化するごとに１ダメージ放出する特殊モーション用コルーチン
    // 特殊モーションでない場合はstartIndexの開始位置を適切な値にして呼び直す
    private IEnumerator ExecuteOutOfFrameDamageCoroutine(EnemyActionCommand command, int actionIndex, int startIndex)
    {
        var currentAction = command.ActionList[actionIndex];
        // Each remaining frame waits 0.2 s before its damage, and a 0.5 s wait follows; for
        // example, 3 frames from index 0 take 1.1 s.
        for (int i = startIndex; i < currentAction.DamageFrameList.Count; i++)
        {
            yield return new WaitForSeconds(0.2f);
            var damageFrame = currentAction.DamageFrameList[i];
            var guardResult = GuardOverlay.CheckGuardResult(damageFrame);
            HeadQuarter.DamageRequest(this, guardResult);
        }

        yield return new WaitForSeconds(0.5f); // ポスト待機
    }
}
