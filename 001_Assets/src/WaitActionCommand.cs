/*
 * Runs a waiting turn. Create computes wait-turn status effects and then ailment post-damages.
 * Execution applies each frame's damages with a 0.4-second pause after each frame, then runs
 * post-damages and pauses 0.1 seconds before Exit.
 */
using System;
using System.Collections;
using UniRx;
using Photon;
using UnityEngine;

public class WaitActionCommand : UnitTurnActionCommand {
    public WaitActionCommand() {
    }

    public override void OnExecute() {
        // The subscription ends with the source actor.
        Observable
            .FromCoroutine(ExecuteCoroutine)
            .Subscribe()
            .AddTo(SourceActor);
    }

    IEnumerator ExecuteCoroutine() {
        SourceUnit.SetWaitAction();
        SourceActor.onActionEnter.OnNext(this);

        // ダメージを実行
        if (DamageFrameList.Count > 0) {
            // Two frames take 0.4 + 0.4 + 0.1 = 0.9 seconds before Exit.
            foreach (var damageFrame in DamageFrameList) {
                foreach (var damage in damageFrame.damageList) {
                    damage.Execute();
                }

                yield return new WaitForSeconds(0.4f);
            }
        }

        ExecutePostDamages();
        yield return new WaitForSeconds(0.1f);

        Exit();
    }

    public void ComputeWaitTurnStatusEffect() {
        SourceUnit.WaitTurnStatusEffect.ComputeWaitTurnStatusEffects(this);
    }

    public static WaitActionCommand Create(Turn turn) {
        var actionCommand = new WaitActionCommand();
        actionCommand.Initialize(turn);
        actionCommand.ComputeWaitTurnStatusEffect();
        actionCommand.SourceActor.Ailment.CreatePostDamage(actionCommand);
        return actionCommand;
    }
}
