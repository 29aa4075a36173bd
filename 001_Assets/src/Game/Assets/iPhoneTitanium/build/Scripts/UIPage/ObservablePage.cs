using System;
using System.Linq;
using UniRx;
using UnityEngine;

public class ObservablePage : Page
{
    private Subject<Unit> onPrepare;
    private Subject<Unit> onTeardown;
    private Subject<Unit> onActivate;
    private Subject<Unit> onSlideInAll;
    private Subject<Unit> onSlideOutAll;
    private Subject<Unit> onWillFetchResource;
    private Subject<IObserver<Unit>> onTeardownRequest;

    private bool hasStopped = true;

    private LoadingManager.Param assetBundleLoadingParam = LoadingManager.Param.Default;

    public IObservable<Unit> OnPrepareAsObservable()
    {
        return onPrepare ?? (onPrepare = new Subject<Unit>());
    }

    public IObservable<Unit> OnTeardownAsObservable()
    {
        return onTeardown ?? (onTeardown = new Subject<Unit>());
    }

    public IObservable<Unit> OnActivateAsObservable()
    {
        return onActivate ?? (onActivate = new Subject<Unit>());
    }

    public IObservable<Unit> OnSlideInAllAsObservable()
    {
        return onSlideInAll ?? (onSlideInAll = new Subject<Unit>());
    }

    public IObservable<Unit> OnSlideOutAllAsObservable()
    {
        return onSlideOutAll ?? (onSlideOutAll = new Subject<Unit>());
    }

    /// <summary>
    /// アセットバンドル貸出前にリソースがフェッチされるようになった時に発火
    /// </summary>
    public IObservable<Unit> OnWillFetchResourceAsObservable()
    {
        return onWillFetchResource ?? (onWillFetchResource = new Subject<Unit>());
    }

    public IObservable<IObserver<Unit>> OnTeardownRequestAsObservable()
    {
        return onTeardownRequest ?? (onTeardownRequest = new Subject<IObserver<Unit>>());
    }

    public sealed override void Prepare()
    {
        SingletonMonoBehaviour<PerformanceService>.Instance.WasteEnergy(this);

        if (!IsPrepared)
        {
            PrepareOnce();
        }

        PrepareAsync(isSuccess =>
        {
            if (isSuccess)
            {
                OnPrepareCore();
            }
            else
            {
                Teardown();
            }
        });
    }

    private void OnPrepareCore()
    {
        if (!hasStopped)
        {
            StopAllTweens();
            hasStopped = true;
        }

        if (onPrepare != null)
        {
            onPrepare.OnNext(Unit.Default);
        }

        Prepared();

        PrepareAssetBundle(assetBundleLoadingParam).Done(() =>
            {
                if (onActivate != null)
                    onActivate.OnNext(Unit.Default);

                // パーツの数が0の場合、Promiseを使えないので特例として直接後処理を呼ぶ
                if (parts.Count == 0)
                {
                    UpdateNavigationPanels();
                    if (onSlideInAll != null)
                    {
                        onSlideInAll.OnNext(Unit.Default);
                    }
                }
                else
                {
                    hasStopped = false;
                    SlideInAll().Done(() =>
                    {
                        hasStopped = true;
                        if (onSlideInAll != null)
                        {
                            onSlideInAll.OnNext(Unit.Default);
                        }

                        SingletonMonoBehaviour<PerformanceService>.Instance.RestituteEnergy(this);
                    });
                }
            });
    }

    public sealed override void Teardown()
    {
        if (!hasStopped)
        {
            StopAllTweens();
            hasStopped = true;
        }

        if (onTeardown != null)
        {
            onTeardown.OnNext(Unit.Default);
        }

        if (!IsAssetBundleLoaded)
        {
            ForceTeardownAssetBundle();
        }

        var deferred = new Promises.Deferred();

        // パーツの数が0の場合、Promiseを使えないので特例として直接後処理を呼ぶ
        if (parts.Count == 0)
        {
            UpdateNavigationPanels();
            deferred.Resolve();
        }
        else
        {
            hasStopped = false;
            SlideOutAll().Done(() =>
            {
                deferred.Resolve();
            });
        }

        deferred.Done(() =>
        {
            Disable();

            hasStopped = true;
            if (onSlideOutAll != null)
            {
                onSlideOutAll.OnNext(Unit.Default);
            }
        });
    }

    protected sealed override void PrepareAssetBundleCore()
    {
        if (onWillFetchResource != null)
        {
            onWillFetchResource.OnNext(Unit.Default);
        }
    }

    public sealed override IObservable<Unit> OnReadyTeardownAsObservable()
    {
        return Observable.Create<Unit>(observer =>
        {
            var disposable = new SingleAssignmentDisposable();

            if (onTeardownRequest == null)
            {
                if (!disposable.IsDisposed)
                {
                    observer.OnNext(Unit.Default);
                    observer.OnCompleted();
                }
            }
            else
            {
                onTeardownRequest.OnNext(observer);
            }

            return disposable;
        });
    }

    protected virtual void PrepareOnce()
    {
    }

    protected virtual void PrepareAsync(Action<bool> complation)
    {
        complation(true);
    }

    /// <summary>
    /// ソートボタンを使用する。OnPrepareで一度のみ呼ばれる
    /// </summary>
    /// <param name="onSortButtonClick">ボタン押下時Callback</param>
    public void UseSortButton(Action onSortButtonClick)
    {
        UseSortButton("レア度", onSortButtonClick);
    }

    /// <summary>
    /// ソートボタンを使用する。OnPrepareで一度のみ呼ばれる
    /// </summary>
    /// <param name="text">ソートボタンのテキスト</param>
    /// <param name="onSortButtonClick">ボタン押下時Callback</param>
    public void UseSortButton(string text, Action onSortButtonClick)
    {
        OnPrepareAsObservable().Subscribe(_ =>
        {
            // タイミングの違いでUseSortButtonを呼ぶタイミングに変更
            base.UseSortButton(text, onSortButtonClick);
        });
    }

    public void UseGuildHeader()
    {
        UseGuildHeader(true, () => SingletonMonoBehaviour<UserService>.Instance.Guild);
    }

    public void UseGuildHeader(bool withCoin)
    {
        UseGuildHeader(withCoin, () => SingletonMonoBehaviour<UserService>.Instance.Guild);
    }

    [Obsolete("Use UseGuildHeader(Func<Guild> guildFunc) insted", true)]
    public void UseGuildHeader(Guild guild)
    {

    }

    [Obsolete("Use UseGuildHeader(bool withCoin, Func<Guild> guildFunc) insted", true)]
    public void UseGuildHeader(bool withCoin, Guild guild)
    {

    }

    protected void UseSortButton(Func<string> textFunc, Action onSortButtonClick)
    {
        OnPrepareAsObservable().Subscribe(_ =>
        {
            // タイミングの違いでUseSortButtonを呼ぶタイミングに変更
            base.UseSortButton(textFunc.Invoke(), onSortButtonClick);
        });
    }

    protected void UseGuildHeader(Func<Guild> guildFunc)
    {
        UseGuildHeader(false, guildFunc);
    }

    protected void UseGuildHeader(bool withCoin, Func<Guild> guildFunc)
    {
        OnPrepareAsObservable().Subscribe(_ =>
        {
            // タイミングの違いでUseGuildHeaderを呼ぶタイミングに変更
            base.UseGuildHeader(withCoin, guildFunc.Invoke());
        });
    }

    protected void UseAssetBundleLoadingView(LoadingManager.Param loadingParam)
    {
        assetBundleLoadingParam = loadingParam;
    }
}

public static class ObservablePageExtensions
{
    public static IDisposable DisposeWhenTeardown(this IDisposable disposable, ObservablePage page)
    {
        page.OnTeardownAsObservable().First().Subscribe(_ =>
        {
            disposable.Dispose();
        });

        return disposable;
    }

    public static IDisposable DisposeWhenSlideOutAll(this IDisposable disposable, ObservablePage page)
    {
        page.OnSlideOutAllAsObservable().First().Subscribe(_ =>
        {
            disposable.Dispose();
        });

        return disposable;
    }
}
