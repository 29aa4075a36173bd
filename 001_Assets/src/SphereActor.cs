/*
 * Plays a sphere activation. It first shows an optional trail effect toward the source actor, then
 * runs each damage frame of the command in turn with a 0.2 s gap after each frame, and finally
 * returns the object to its pool. PlayAsync stores the command before the coroutine starts, and
 * Despawn clears it afterwards.
 */
using System;
using System.Collections;
using UniRx;
using UnityEngine;

public class SphereActor : MonoBehaviour
{
    static readonly float TRAIL_TIME = 0.2f;

    private Sphere sphere;
    private Vector3 fromPosition;
    private SphereActivateCommand command;

    public IObservable<UniRx.Unit> PlayAsync(SphereActivateCommand command, Transform fromTransform, Sphere sphere)
    {
        this.command = command;
        this.sphere = sphere;
        this.fromPosition = fromTransform.position;
        return Observable.FromCoroutine(() => PlayCoroutine());
    }

    private IEnumerator PlayCoroutine()
    {
        // get trail effect
        if (command.SourceUnitId != BattleUnit.NULL_UNIT_ID)
        {
            // The trail ends at the source actor's centre, so it is skipped when the command has
            // no source unit.
            yield return SingletonMonoBehaviour<BattleEffectManager>.Instance.PlayTrailAnimation(TRAIL_TIME, fromPosition, ComputeTargetPosition()).StartAsCoroutine();
        }

        // execute damage
        foreach(var frame in command.DamageFrameList)
        {
            foreach(var damage in frame.damageList)
            {
                ExecuteDamage(damage);
            }
            yield return Observable.Timer(System.TimeSpan.FromSeconds(0.2)).ToYieldInstruction();
        }

        Despawn();
    }

    private void Despawn()
    {
        command = null;
        sphere = null;
        fromPosition = Vector3.zero;
        var poolHandler = GetComponent<ObjectPoolHandler>();
        if (poolHandler != null)
        {
            poolHandler.Despawn();
        }
    }

    private void ExecuteDamage(Damage damage)
    {
        // The effect is shown for every damage, including ones with nothing to apply.
        if (damage.HasDamage)
        {
            damage.Execute();
        }

        SingletonMonoBehaviour<BattleEffectManager>.Instance.ShowEffect(
            damage.EffectType,
            damage.TargetUnit.CharacterModel
        );
    }

    private Vector3 ComputeTargetPosition()
    {
        return command.SourceActor.CharacterModel.CenterPosition;
    }
}
