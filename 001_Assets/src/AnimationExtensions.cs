using System;
using UniRx;
using UnityEngine;

/// <summary>
/// Animation (レガシー) を1回再生して終わりを待つ拡張
/// </summary>
public static class AnimationExtensions
{
    public static IObservable<UniRx.Unit> PlayOnceAsObservable(this Animation animation)
    {
        return Observable.Create<UniRx.Unit>(observer =>
        {
            if (!animation.Play())
            {
                observer.OnNext(UniRx.Unit.Default);
                observer.OnCompleted();
                return Disposable.Empty;
            }
            return Observable.EveryUpdate()
                .Where(_ => animation == null || !animation.isPlaying)
                .Take(1)
                .Select(_ => UniRx.Unit.Default)
                .Subscribe(observer);
        });
    }
}
