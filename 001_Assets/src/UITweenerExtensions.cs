using System;
using UniRx;

/// <summary>
/// NGUI の Tween を1回再生して終わりを待つ拡張
/// </summary>
public static class UITweenerExtensions
{
    public static IObservable<UniRx.Unit> PlayOnceAsObservable(this UITweener tweener)
    {
        return Observable.Create<UniRx.Unit>(observer =>
        {
            EventDelegate finished = EventDelegate.Add(tweener.onFinished, () =>
            {
                observer.OnNext(UniRx.Unit.Default);
                observer.OnCompleted();
            }, true);
            tweener.PlayForward();
            return Disposable.Create(() => EventDelegate.Remove(tweener.onFinished, finished));
        });
    }
}
