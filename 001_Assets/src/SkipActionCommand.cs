/*
 * Runs a turn that a unit loses to an ailment. Create queues an effect-only post-damage on the
 * unit itself, plus any ailment post-damages. Execution marks the unit as waiting, announces the
 * action, runs the post-damages, pauses 0.4 seconds and exits.
 */
using UniRx;
using Photon;
using System.Collections;
using UnityEngine;

public class SkipActionCommand : UnitTurnActionCommand {
    public SkipActionCommand() {
    }

    public override void OnExecute() {
        // The coroutine subscription is tied to the source actor's lifetime.
        Observable
            .FromCoroutine(() => ExecuteCoroutine())
            .Subscribe()
            .AddTo(SourceActor);
    }

    IEnumerator ExecuteCoroutine() {
        SourceUnit.SetWaitAction();
        SourceActor.onActionEnter.OnNext(this);

        ExecutePostDamages();
        yield return new WaitForSeconds(0.4f);

        Exit();
    }

    public static SkipActionCommand Create(Turn turn, AilmentSeries ailmentSeries) {
        var actionCommand = new SkipActionCommand();
        actionCommand.Initialize(turn);
        var damage = Damage.EffectOnly(actionCommand.SourceUnit);
        damage.EffectType = BattleEffectManager.GetAilmentEffect(ailmentSeries);
        actionCommand.PostDamageList.Add(damage);
        actionCommand.SourceActor.Ailment.CreatePostDamage(actionCommand);
        return actionCommand;
    }
}
