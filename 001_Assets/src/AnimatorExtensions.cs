using System;
using UniRx;
using UnityEngine;

/// <summary>
/// Animator を再生して終わりを待つ拡張
/// </summary>
public static class AnimatorExtensions
{
    /// <summary>
    /// 既定のステートを最初から再生する
    /// </summary>
    public static void PlayDefault(this Animator animator)
    {
        animator.Rebind();
    }

    /// <summary>
    /// 既定のステートを最初から再生し、1回分終わったら流れて完了する
    /// </summary>
    public static IObservable<UniRx.Unit> PlayDefaultAsObservable(this Animator animator)
    {
        return Observable.Create<UniRx.Unit>(observer =>
        {
            animator.PlayDefault();
            int stateHash = animator.GetCurrentAnimatorStateInfo(0).shortNameHash;
            return WaitForEnd(animator, stateHash).Subscribe(observer);
        });
    }

    /// <summary>
    /// stateName を最初から再生し、1回分終わったら流れて完了する
    /// </summary>
    public static IObservable<UniRx.Unit> PlayAsObservable(this Animator animator, string stateName)
    {
        return Observable.Create<UniRx.Unit>(observer =>
        {
            animator.Play(stateName, 0, 0f);
            return WaitForEnd(animator, Animator.StringToHash(stateName)).Subscribe(observer);
        });
    }

    // そのステートの normalizedTime が 1 に届いた (または別のステートに移った) フレームで流れる
    static IObservable<UniRx.Unit> WaitForEnd(Animator animator, int stateHash)
    {
        return Observable.EveryUpdate()
            .Where(_ => animator == null || IsFinished(animator.GetCurrentAnimatorStateInfo(0), stateHash))
            .Take(1)
            .Select(_ => UniRx.Unit.Default);
    }

    static bool IsFinished(AnimatorStateInfo info, int stateHash)
    {
        return info.shortNameHash != stateHash || info.normalizedTime >= 1f;
    }
}
