using System;
using UniRx;
using UnityEngine;

public static class ObservableProgressExtensions
{
    /// <summary>
    /// 購読してからの経過時間の割合 (0..1) を source が流れるたびに流し、dueTime 秒で 1 を流して完了する
    /// </summary>
    public static IObservable<float> TimeProgress<T>(this IObservable<T> source, float dueTime)
    {
        return Observable.Create<float>(observer =>
        {
            float startTime = Time.time;
            IDisposable subscription = null;
            bool completed = false;
            subscription = source.Subscribe(_ =>
            {
                if (completed)
                {
                    return;
                }
                float progress = dueTime > 0f ? Mathf.Clamp01((Time.time - startTime) / dueTime) : 1f;
                observer.OnNext(progress);
                if (progress >= 1f)
                {
                    completed = true;
                    observer.OnCompleted();
                    if (subscription != null)
                    {
                        subscription.Dispose();
                    }
                }
            }, observer.OnError, observer.OnCompleted);
            return Disposable.Create(() =>
            {
                completed = true;
                subscription.Dispose();
            });
        });
    }
}
