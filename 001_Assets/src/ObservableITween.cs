using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

/// <summary>
/// iTween の動きを IObservable で待つ (終わったら1回流れて完了する)
/// </summary>
public static class ObservableITween
{
    public static IObservable<UniRx.Unit> MoveTo(this GameObject target, Hashtable args)
    {
        return Observable.Create<UniRx.Unit>(observer =>
        {
            var receiver = target.AddMissingComponent<ObservableITweenReceiver>();
            int id = receiver.Register(() =>
            {
                observer.OnNext(UniRx.Unit.Default);
                observer.OnCompleted();
            });
            var tweenArgs = new Hashtable(args);
            tweenArgs["oncomplete"] = ObservableITweenReceiver.CompleteMethodName;
            tweenArgs["oncompletetarget"] = target;
            tweenArgs["oncompleteparams"] = id;
            iTween.MoveTo(target, tweenArgs);
            return Disposable.Create(() =>
            {
                if (receiver != null)
                {
                    receiver.Unregister(id);
                }
            });
        });
    }
}

/// <summary>
/// iTween の oncomplete を受けて、待っている購読者へ知らせる
/// </summary>
public class ObservableITweenReceiver : MonoBehaviour
{
    public const string CompleteMethodName = "OnObservableITweenComplete";

    private readonly Dictionary<int, Action> waitings = new Dictionary<int, Action>();
    private int nextId;

    public int Register(Action onComplete)
    {
        int id = ++nextId;
        waitings[id] = onComplete;
        return id;
    }

    public void Unregister(int id)
    {
        waitings.Remove(id);
    }

    void OnObservableITweenComplete(int id)
    {
        Action onComplete;
        if (waitings.TryGetValue(id, out onComplete))
        {
            waitings.Remove(id);
            onComplete();
        }
    }
}
