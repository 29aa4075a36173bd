/*
 * Wraps the Page lifecycle so subclasses and outside code react through UniRx subjects instead of
 * overrides. Each subject is created lazily when its stream is first requested, and each lifecycle
 * step raises a subject only if it exists. Prepare runs PrepareOnce until the page is prepared,
 * then PrepareAsync. On success, OnPrepareCore raises onPrepare, loads asset bundles, raises
 * onActivate and slides parts in; on failure it falls through to Teardown. Teardown raises
 * onTeardown, slides parts out and then disables the page. The Use* helpers defer base header and
 * sort-button setup until onPrepare fires.
 */
using System;
using System.Linq;
using UniRx;
using UnityEngine;

public class ObservablePage : Page
{
    private Subject<UniRx.Unit> onPrepare;
    private Subject<UniRx.Unit> onTeardown;
    private Subject<UniRx.Unit> onActivate;
    private Subject<UniRx.Unit> onSlideInAll;
    private Subject<UniRx.Unit> onSlideOutAll;
    private Subject<UniRx.Unit> onWillFetchResource;
    private Subject<IObserver<UniRx.Unit>> onTeardownRequest;

    /// <summary>
    /// Set to false only while a slide-in or slide-out started here is running; both Prepare and
    /// Teardown check it to stop leftover tweens before starting new ones.
    /// </summary>
    private bool hasStopped = true;

    /// <summary>
    /// Read in each OnPrepareCore call, so UseAssetBundleLoadingView must run before Prepare to
    /// affect that load.
    /// </summary>
    private LoadingManager.Param assetBundleLoadingParam = LoadingManager.Param.Default;

    public IObservable<UniRx.Unit> OnPrepareAsObservable()
    {
        // The field stays null until someone asks for the stream, which is what the null checks at
        // each emit site rely on.
        return onPrepare ?? (onPrepare = new Subject<UniRx.Unit>());
    }

    public IObservable<UniRx.Unit> OnTeardownAsObservable()
    {
        return onTeardown ?? (onTeardown = new Subject<UniRx.Unit>());
    }

    public IObservable<UniRx.Unit> OnActivateAsObservable()
    {
        return onActivate ?? (onActivate = new Subject<UniRx.Unit>());
    }

    public IObservable<UniRx.Unit> OnSlideInAllAsObservable()
    {
        return onSlideInAll ?? (onSlideInAll = new Subject<UniRx.Unit>());
    }

    public IObservable<UniRx.Unit> OnSlideOutAllAsObservable()
    {
        return onSlideOutAll ?? (onSlideOutAll = new Subject<UniRx.Unit>());
    }

    /// <summary>
    /// アセットバンドル貸出前にリソースがフェッチされるようになった時に発火
    /// </summary>
    public IObservable<UniRx.Unit> OnWillFetchResourceAsObservable()
    {
        return onWillFetchResource ?? (onWillFetchResource = new Subject<UniRx.Unit>());
    }

    public IObservable<IObserver<UniRx.Unit>> OnTeardownRequestAsObservable()
    {
        // Listeners receive the observer of each OnReadyTeardownAsObservable subscriber and signal
        // readiness by calling OnNext/OnCompleted on it themselves.
        return onTeardownRequest ?? (onTeardownRequest = new Subject<IObserver<UniRx.Unit>>());
    }

    public sealed override void Prepare()
    {
        // Balanced by RestituteEnergy once the slide-in in OnPrepareCore finishes.
        SingletonMonoBehaviour<PerformanceService>.Instance.WasteEnergy(this);

        // IsPrepared is set by Prepared() inside OnPrepareCore, so PrepareOnce keeps running on
        // each Prepare until one succeeds.
        if (!IsPrepared)
        {
            PrepareOnce();
        }

        // The default PrepareAsync reports success at once; subclasses can delay it or report
        // false, in which case the page tears itself down instead of appearing.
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
        // A slide from an earlier Prepare or Teardown may still be running, and stopping it first
        // keeps two tween sets from moving the same parts.
        if (!hasStopped)
        {
            StopAllTweens();
            hasStopped = true;
        }

        // Raised before Prepared() and the bundle load, so UseSortButton and UseGuildHeader
        // subscribers configure the header before anything slides in.
        if (onPrepare != null)
        {
            onPrepare.OnNext(UniRx.Unit.Default);
        }

        Prepared();

        // onActivate fires only after the bundles finish loading, possibly well after onPrepare
        // when a loading view is configured.
        PrepareAssetBundle(assetBundleLoadingParam).Done(() =>
            {
                if (onActivate != null)
                    onActivate.OnNext(UniRx.Unit.Default);

                // パーツの数が0の場合、Promiseを使えないので特例として直接後処理を呼ぶ
                if (parts.Count == 0)
                {
                    UpdateNavigationPanels();
                    if (onSlideInAll != null)
                    {
                        onSlideInAll.OnNext(UniRx.Unit.Default);
                    }

                    SingletonMonoBehaviour<PerformanceService>.Instance.RestituteEnergy(this);
                }
                else
                {
                    // Marks the slide as running so a Teardown arriving before it completes stops
                    // its tweens.
                    hasStopped = false;
                    SlideInAll().Done(() =>
                    {
                        hasStopped = true;
                        if (onSlideInAll != null)
                        {
                            onSlideInAll.OnNext(UniRx.Unit.Default);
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
            onTeardown.OnNext(UniRx.Unit.Default);
        }

        // Runs only when bundles report not loaded, such as a Teardown arriving before the load in
        // OnPrepareCore finished, or after PrepareAsync reported failure.
        if (!IsAssetBundleLoaded)
        {
            ForceTeardownAssetBundle();
        }

        // The Deferred joins the zero-part path and the slide-out path so Disable and
        // onSlideOutAll run in one place after either.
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
            // Disable runs before onSlideOutAll is raised, so DisposeWhenSlideOutAll subscribers
            // see an already disabled page.
            Disable();

            hasStopped = true;
            if (onSlideOutAll != null)
            {
                onSlideOutAll.OnNext(UniRx.Unit.Default);
            }
        });
    }

    protected sealed override void PrepareAssetBundleCore()
    {
        if (onWillFetchResource != null)
        {
            onWillFetchResource.OnNext(UniRx.Unit.Default);
        }
    }

    /// <summary>
    /// With no teardown-request listener, each subscriber gets one value and completion at once.
    /// Otherwise its observer is handed to the listeners, and the sequence stays silent until one
    /// of them calls OnNext/OnCompleted on it.
    /// </summary>
    public sealed override IObservable<UniRx.Unit> OnReadyTeardownAsObservable()
    {
        return Observable.Create<UniRx.Unit>(observer =>
        {
            var disposable = new SingleAssignmentDisposable();

            if (onTeardownRequest == null)
            {
                if (!disposable.IsDisposed)
                {
                    observer.OnNext(UniRx.Unit.Default);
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

    /// <summary>
    /// Subclasses call complation once the work ends: true continues to OnPrepareCore, false runs
    /// Teardown.
    /// </summary>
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
        // Each call adds a subscription, so the base button setup repeats on every later
        // onPrepare, and calling this twice sets it up twice per prepare.
        OnPrepareAsObservable().Subscribe(_ =>
        {
            // タイミングの違いでUseSortButtonを呼ぶタイミングに変更
            base.UseSortButton(text, onSortButtonClick);
        });
    }

    public void UseGuildHeader()
    {
        // The guild is read through a lambda when onPrepare fires, not when this method is called;
        // the coin display is on here.
        UseGuildHeader(true, () => SingletonMonoBehaviour<UserService>.Instance.Guild);
    }

    public void UseGuildHeader(bool withCoin)
    {
        UseGuildHeader(withCoin, () => SingletonMonoBehaviour<UserService>.Instance.Guild);
    }

    /// <summary>
    /// Obsolete with error set to true, so any call fails to compile.
    /// </summary>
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
        // textFunc is invoked at each onPrepare, so the label can reflect state at prepare time.
        OnPrepareAsObservable().Subscribe(_ =>
        {
            // タイミングの違いでUseSortButtonを呼ぶタイミングに変更
            base.UseSortButton(textFunc.Invoke(), onSortButtonClick);
        });
    }

    protected void UseGuildHeader(Func<Guild> guildFunc)
    {
        // Coin display is off here, unlike the public parameterless overload.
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
    /// <summary>
    /// First() takes only the next onTeardown value, so the disposable is released at the first
    /// teardown after this call and the subscription then ends.
    /// </summary>
    public static IDisposable DisposeWhenTeardown(this IDisposable disposable, ObservablePage page)
    {
        page.OnTeardownAsObservable().First().Subscribe(_ =>
        {
            disposable.Dispose();
        });

        return disposable;
    }

    /// <summary>
    /// Works like DisposeWhenTeardown, but waits until the slide-out has ended and the page is
    /// disabled.
    /// </summary>
    public static IDisposable DisposeWhenSlideOutAll(this IDisposable disposable, ObservablePage page)
    {
        page.OnSlideOutAllAsObservable().First().Subscribe(_ =>
        {
            disposable.Dispose();
        });

        return disposable;
    }
}
