/*
 * Base for pages whose lifecycle runs as coroutines: Prepare, Resume, Pause and Teardown each wrap
 * a coroutine in an observable. Subclasses hook in through empty virtual methods instead of
 * overriding the sealed lifecycle methods. Slide parts are built once from serialized TweenPart
 * entries on the first prepare. Prepare, Resume and Pause subscriptions are held in
 * teardownDisposable, which Teardown clears first, so a prepare still waiting on asset bundles is
 * cancelled before the slide-out begins.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;

[System.Serializable]
public struct TweenPart
{
    public Transform target;
    public Direction direction;
    public float from;
    public float to;

    public enum Direction
    {
        Horizontal,
        Vertical,
    }

    /// <summary>
    /// Converts inspector data into a Page.Part that moves the target's GameObject between from and
    /// to along the chosen axis.
    /// </summary>
    public Page.Part ToPart()
    {
        switch (direction)
        {
            case Direction.Horizontal:
                return Page.Part.MoveHorizontal(target.gameObject, from, to);
            case Direction.Vertical:
                return Page.Part.MoveVertical(target.gameObject, from, to);
            default:
                return null;
        }
    }
}

public abstract class PageBase : Page
{
    [SerializeField]
    private TweenPart[] tweenParts;

    [SerializeField]
    private LoadingManager.Param assetBundleLoadingParam = LoadingManager.Param.Default;

    /// <summary>
    /// CompositeDisposable.Clear disposes the held subscriptions but leaves the composite usable,
    /// so later Prepare calls can add to it again.
    /// </summary>
    private CompositeDisposable teardownDisposable = new CompositeDisposable();

    public sealed override void Prepare()
    {
        // Preapareで待機中にTeardownDisposableされていた場合対策
        Observable.FromCoroutine(() => PrepareCoroutine(OnPrepare))
            .Subscribe()
            .AddTo(teardownDisposable);
    }

    public sealed override void Teardown()
    {
        // Preapare待機中にTeardownを実行された場合、対策
        teardownDisposable.Clear();

        // Tied to the component with AddTo(this) rather than to teardownDisposable, so the Clear
        // above cannot cancel it.
        Observable.FromCoroutine(() => TeardownCoroutine(OnTeardown))
            .Subscribe()
            .AddTo(this);
    }

    public sealed override void Resume()
    {
        // Resume stops running tweens before entering the coroutine, which also calls
        // CancelTweens.
        StopAllTweens();
        Observable.FromCoroutine(() => PrepareCoroutine(OnResume))
            .Subscribe()
            .AddTo(teardownDisposable);
    }

    public sealed override void Pause()
    {
        Observable.FromCoroutine(() => TeardownCoroutine(OnPause))
            .Subscribe()
            .AddTo(teardownDisposable);
    }

    protected sealed override void PrepareAssetBundleCore()
    {
        OnPrepareAssetBundle();
    }

    private IEnumerator PrepareCoroutine(System.Action callback)
    {
        SingletonMonoBehaviour<PerformanceService>.Instance.WasteEnergy(this);

        CancelTweens();

        // Tween parts and OnInitialize run only before the first Prepared() call, so later
        // prepares and resumes do not add the parts twice.
        if (!IsPrepared)
        {
            PrepareTweenParts();

            OnInitialize();
        }

        Prepared();

        // The background and BGM fields may already have been changed by InitBackground, InitBGM
        // or the Inherit helpers before this runs.
        UseBackground(ref backgroundConfig);
        UseBGM(bgmName);

        // The bundles are loaded before the callback runs, so OnPrepare and OnResume can use
        // loaded assets.
        yield return PrepareAssetBundle(assetBundleLoadingParam).ToCoroutine();

        callback();

        if (parts.Count > 0)
        {
            yield return SlideInAll().ToCoroutine();
        }
        else
        {
            UpdateNavigationPanels();
        }

        OnSlideInAll();

        SingletonMonoBehaviour<PerformanceService>.Instance.RestituteEnergy(this);
    }

    // Page.TeardownCoroutineと競合しているため、名前を後ろにCoroutineを付けました。
    private IEnumerator TeardownCoroutine(System.Action callback)
    {
        CancelTweens();

        if (parts.Count > 0)
        {
            yield return SlideOutAll().ToCoroutine();
        }
        else
        {
            UpdateNavigationPanels();
        }

        // OnSlideOutAll runs before the lifecycle callback, which is the reverse of the prepare
        // side, where the callback runs before the slide-in.
        OnSlideOutAll();

        callback();

        Disable();
    }

    private void PrepareTweenParts()
    {
        foreach (var tweenPart in tweenParts)
        {
            AddPart(tweenPart.ToPart(), false);
        }
    }

    public void CancelTweens()
    {
        foreach (var part in parts)
        {
            iTween.Stop(part.Target);
        }
    }

    protected void InheritBGM()
    {
        if (stack.Count == 0)
        {
            return;
        }

        // Takes bgmName from the first page in the stack's enumeration order that has one; if none
        // has one, bgmName stays as it was.
        foreach (var page in stack)
        {
            if (!string.IsNullOrEmpty(page.bgmName))
            {
                bgmName = page.bgmName;
                break;
            }
        }
    }

    protected void InheritBackground()
    {
        if (stack.Count == 0)
        {
            return;
        }

        // Copies the whole background config from the first page in the stack that names an asset.
        foreach (var page in stack)
        {
            if (!string.IsNullOrEmpty(page.backgroundConfig.assetName))
            {
                backgroundConfig = page.backgroundConfig;
                break;
            }
        }
    }

    public void InitBGM(string bgmName)
    {
        this.bgmName = bgmName;
    }

    public void InitBackground(string backgroundName, bool willBlur, bool opaque)
    {
        backgroundConfig = new Page.BackgroundConfig
        {
            assetName = backgroundName,
            willBlur = willBlur,
            opaque = opaque
        };
    }

    protected virtual void OnInitialize()
    {
    }

    protected virtual void OnPrepare()
    {
    }

    protected virtual void OnPrepareAssetBundle()
    {
    }

    protected virtual void OnTeardown()
    {
    }

    protected virtual void OnResume()
    {
    }

    protected virtual void OnPause()
    {
    }

    protected virtual void OnSlideInAll()
    {
    }

    protected virtual void OnSlideOutAll()
    {
    }
}
