using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Promises;
using UniRx;
using UnityEngine;

/// <summary>
/// 画面(ページ)の基底
/// プレハブから作られ、マイページのレイヤー(L2)に置かれる
/// 遷移の履歴はstackに積まれる
/// </summary>
public class Page : MonoBehaviour
{
    #region Static

    /// <summary>
    /// バッジ状態を確認する間隔(秒)
    /// </summary>
    public const float BADGE_STATUS_CHECK_SPAN = 60f;

    /// <summary>
    /// 遷移の履歴
    /// </summary>
    public static Stack<Page> stack = new Stack<Page>();

    /// <summary>
    /// 表示中のページ
    /// </summary>
    public static Page current;

    /// <summary>
    /// マイページのマネージャー
    /// </summary>
    public static MyPageManager manager;

    /// <summary>
    /// 戻る遷移の途中か
    /// </summary>
    public static bool IsBackTransition { get; private set; }

    private static int lastQuestChapterId = 1;

    // 並び替えボタンのラベルが今どのページの文字か(ページが直接書いた文字はそのページの間残す)
    private static Page sortLabelPage;

    public enum HeaderPosition
    {
        Visible,
        Hidden,
    }

    public enum FooterPosition
    {
        Visible,
        Hidden,
    }

    public enum SubHeaderPosition
    {
        Visible,
        Hidden,
    }

    public enum FunctionFooterPosition
    {
        Visible,
        Hidden,
    }

    public enum FunctionFooterMode
    {
        None,
        Edit,
        GuildBattlePartyEdit,
        Sell,
        Composition,
        Evolution,
    }

    /// <summary>
    /// 親に対するページの位置(余白)
    /// </summary>
    public struct Anchor
    {
        public int left;
        public int top;
        public int right;
        public int bottom;

        public Anchor(int left = 0, int top = 0, int right = 0, int bottom = 0)
        {
            this.left = left;
            this.top = top;
            this.right = right;
            this.bottom = bottom;
        }
    }

    [Serializable]
    public struct BackgroundConfig
    {
        public string assetName;
        public bool willBlur;
        public bool opaque;
    }

    /// <summary>
    /// スライドで出入りするページの部品
    /// </summary>
    public class Part
    {
        public GameObject Target { get; private set; }

        private readonly Vector3 hiddenPosition;
        private readonly Vector3 shownPosition;
        private readonly bool isLocal;

        /// <summary>
        /// 隠れた位置と表示位置(ワールド座標)の間を動く部品
        /// </summary>
        public Part(GameObject target, Vector3 hiddenPosition, Vector3 shownPosition)
            : this(target, hiddenPosition, shownPosition, false)
        {
        }

        private Part(GameObject target, Vector3 hiddenPosition, Vector3 shownPosition, bool isLocal)
        {
            Target = target;
            this.hiddenPosition = hiddenPosition;
            this.shownPosition = shownPosition;
            this.isLocal = isLocal;
        }

        public static Part MoveHorizontal(GameObject target, float from, float to)
        {
            var position = target.transform.localPosition;
            return new Part(target, new Vector3(from, position.y, position.z), new Vector3(to, position.y, position.z), true);
        }

        public static Part MoveVertical(GameObject target, float from, float to)
        {
            var position = target.transform.localPosition;
            return new Part(target, new Vector3(position.x, from, position.z), new Vector3(position.x, to, position.z), true);
        }

        // 0で隠れた位置、1で表示位置
        public void Place(float t)
        {
            var position = Vector3.Lerp(hiddenPosition, shownPosition, t);
            if (isLocal)
            {
                Target.transform.localPosition = position;
            }
            else
            {
                Target.transform.position = position;
            }
        }
    }

    private const float SLIDE_SECONDS = 0.25f;
    private const string LAYER_NAVIGATION = "L3";

    #endregion

    #region Navigation objects

    private static Transform NavigationTransform
    {
        get { return manager.L3Object.transform; }
    }

    private static GameObject FindNavigation(string path)
    {
        var t = NavigationTransform.Find(path);
        return t == null ? null : t.gameObject;
    }

    public static GameObject HeaderObject
    {
        get { return manager.headerObject != null ? manager.headerObject : FindNavigation("HeaderPanel/Header"); }
    }

    public static GameObject GuildHeaderObject
    {
        get { return FindNavigation("GuildHeaderPanel/GuildHeader"); }
    }

    public static GameObject FooterObject
    {
        get { return FindNavigation("FooterPanel/Footer"); }
    }

    public static GameObject SubHeaderObject
    {
        get { return FindNavigation("SubHeaderPanel"); }
    }

    public static GameObject SubHeaderInnerObject
    {
        get { return FindNavigation("SubHeaderPanel/SubHeader"); }
    }

    public static UILabel SubHeaderLabel
    {
        get { return SubHeaderInnerObject.transform.Find("Label").GetComponent<UILabel>(); }
    }

    public static UIButton SortButton
    {
        get { return SubHeaderInnerObject.transform.Find("SortButton").GetComponent<UIButton>(); }
    }

    public static UILabel SortButtonLabel
    {
        get { return SortButton.transform.Find("Label").GetComponent<UILabel>(); }
    }

    public static UIButton UpdateButton
    {
        get { return SubHeaderInnerObject.transform.Find("UpdateButton").GetComponent<UIButton>(); }
    }

    public static GameObject GuildSubHeaderObject
    {
        get { return FindNavigation("GuildSubHeaderPanel"); }
    }

    public static GameObject QuestSubHeaderObject
    {
        get { return FindNavigation("QuestSubHeaderPanel"); }
    }

    public static GameObject SubFooterObject
    {
        get { return FindNavigation("SubFooterPanel"); }
    }

    public static GameObject SubFooterInnerObject
    {
        get { return FindNavigation("SubFooterPanel/SubFooter"); }
    }

    public static UIButton BackButton
    {
        get { return SubFooterInnerObject.transform.Find("BackButtonAnchor/BackButton").GetComponent<UIButton>(); }
    }

    public static GameObject BackButtonObject
    {
        get { return BackButton.gameObject; }
    }

    public static GameObject FunctionFooterObject
    {
        get { return FindNavigation("FunctionFooter"); }
    }

    public static UIWidget TopicListButtonWidget
    {
        get { return FindNavigation("TopicListButton").GetComponent<UIWidget>(); }
    }

    #endregion

    #region Static methods

    /// <summary>
    /// 全ページを破棄して初期状態に戻す(コントローラー切替時)
    /// </summary>
    public static void Initalize()
    {
        foreach (var page in stack)
        {
            if (page != null)
            {
                Destroy(page.gameObject);
            }
        }
        stack.Clear();

        if (current != null)
        {
            Destroy(current.gameObject);
        }
        current = null;
        IsBackTransition = false;
    }

    /// <summary>
    /// プレハブからページを作り、親の下に置く
    /// </summary>
    public static Transform PreparePrefab(string path, string name, GameObject parent, Anchor anchor, bool active = true)
    {
        var prefab = Resources.Load<GameObject>(path + "/" + name);
        var go = NGUITools.AddChild(parent, prefab);
        go.name = name;

        var rect = go.GetComponent<UIRect>();
        if (rect != null)
        {
            rect.SetAnchor(parent, anchor.left, anchor.bottom, anchor.right, anchor.top);
        }

        go.SetActive(active);
        return go.transform;
    }

    public static T PreparePagePrefab<T>(string path, string name) where T : Page
    {
        return PreparePagePrefab<T>(path, name, manager.L2Object, new Anchor(0, 0, 0, 0));
    }

    public static T PreparePagePrefab<T>(string path, string name, GameObject parent, Anchor anchor, bool active = true) where T : Page
    {
        return PreparePrefab(path, name, parent, anchor, active).GetComponent<T>();
    }

    /// <summary>
    /// ページで使うポップアップを用意する
    /// </summary>
    public static T PreparePopupPrefab<T>(string path, string name, GameObject parent = null) where T : PopupComponent
    {
        return PopupComponent.PreparePopupPrefab<T>(path, name, parent);
    }

    public static IObservable<T> GoToNextPage<T>(string path, string name) where T : Page
    {
        return GoToNextPage<T>(path, name, manager.L2Object, new Anchor(0, 0, 0, 0), true);
    }

    public static IObservable<T> GoToNextPage<T>(string path, string name, GameObject parent, bool active = true) where T : Page
    {
        return GoToNextPage<T>(path, name, parent, new Anchor(0, 0, 0, 0), active);
    }

    /// <summary>
    /// 表示中のページを履歴に積み、次のページを作る
    /// 作ったページが流れるので、購読側でPrepareすること
    /// </summary>
    public static IObservable<T> GoToNextPage<T>(string path, string name, GameObject parent, Anchor anchor, bool active = true) where T : Page
    {
        return LeaveCurrent(previous =>
        {
            IsBackTransition = false;
            if (previous != null)
            {
                stack.Push(previous);
                previous.Pause();
            }
            var page = PreparePagePrefab<T>(path, name, parent, anchor, active);
            page.IsBackButtonClicked = false;
            return page;
        });
    }

    /// <summary>
    /// 履歴を捨てて、ページを一番下のページにする
    /// </summary>
    public static IObservable<T> GoToRootPage<T>(T page) where T : Page
    {
        return LeaveCurrent(previous =>
        {
            IsBackTransition = false;
            var pages = stack.ToArray();
            stack.Clear();
            foreach (var stacked in pages)
            {
                if (stacked != null && stacked != page && stacked != previous)
                {
                    Destroy(stacked.gameObject);
                }
            }
            // 自分で閉じ終えたページ(結果画面の終了など)は閉じ直さない
            if (previous != null && previous != page && previous.gameObject.activeSelf)
            {
                previous.Teardown();
            }
            page.IsBackButtonClicked = false;
            return page;
        });
    }

    /// <summary>
    /// 表示中のページを閉じ、履歴の一つ前のページに戻る
    /// </summary>
    public static void GoBackPage()
    {
        if (stack.Count == 0)
        {
            return;
        }

        LeaveCurrent(previous =>
        {
            if (stack.Count == 0)
            {
                return null;
            }
            IsBackTransition = true;
            var page = stack.Pop();
            if (previous != null && previous != page)
            {
                previous.Teardown();
            }
            page.IsBackButtonClicked = true;
            page.Resume();
            return page;
        }).Subscribe();
    }

    /// <summary>
    /// 表示中のページを残したまま、ページを重ねて表示する
    /// </summary>
    public static void ChangePageAdditive<T>(T page) where T : Page
    {
        LeaveCurrent(previous =>
        {
            IsBackTransition = false;
            if (previous != null)
            {
                stack.Push(previous);
                previous.Pause();
            }
            page.IsBackButtonClicked = false;
            page.Prepare();
            return page;
        }).Subscribe();
    }

    // 表示中のページが閉じてよくなってから遷移する
    private static IObservable<T> LeaveCurrent<T>(Func<Page, T> transition) where T : Page
    {
        return Observable.Create<T>(observer =>
        {
            var previous = current;
            Action run = () =>
            {
                var page = transition(previous);
                if (page != null)
                {
                    observer.OnNext(page);
                }
                observer.OnCompleted();
            };

            if (previous == null)
            {
                run();
                return Disposable.Empty;
            }
            return previous.OnReadyTeardownAsObservable().First().Subscribe(_ => run(), observer.OnError);
        });
    }

    /// <summary>
    /// BGMを読み込んで再生する(同じBGMが流れていればそのまま)
    /// </summary>
    public static void PrepareBGM(string bgmName)
    {
        if (string.IsNullOrEmpty(bgmName))
        {
            return;
        }

        var audio = SingletonMonoBehaviour<AudioService>.Instance;
        var playing = audio.CurrentBGM;
        if (playing != null && playing.name == bgmName)
        {
            return;
        }

        var path = AssetPath.GetBgm(bgmName);
        var resources = SingletonMonoBehaviour<ResourceService>.Instance;
        resources.WillFetch(path);
        resources.Fetch(LoadingManager.Param.None).Done(() =>
        {
            var clip = resources.Load<AudioClip>(path);
            if (clip == null)
            {
                return;
            }
            clip.name = bgmName;
            audio.SetBGM(clip);
            audio.PlayBGM();
        });
    }

    /// <summary>
    /// ポップアップなどで変えたBGMを元に戻す
    /// </summary>
    public static void ResumeBGM(string bgmName)
    {
        PrepareBGM(bgmName);
    }

    #endregion

    #region Instance

    protected List<Part> parts = new List<Part>();
    protected ResourceService resource
    {
        get { return SingletonMonoBehaviour<ResourceService>.Instance; }
    }

    protected internal string bgmName;
    protected internal BackgroundConfig backgroundConfig;

    private HeaderPosition headerPosition = HeaderPosition.Visible;
    private FooterPosition footerPosition = FooterPosition.Visible;
    private bool usingGuildHeader;
    private bool guildHeaderHidesCurrency;
    private Guild headerGuild;
    private string subHeaderText;
    private bool usingSubHeader;
    private ChapterType? questSubHeaderType;
    private bool usingSubFooter = true;
    private bool usingBackButton = true;
    private FunctionFooterMode functionFooterMode = FunctionFooterMode.None;
    private FunctionFooterPosition functionFooterPosition = FunctionFooterPosition.Hidden;
    private string sortButtonText;
    private Action onSortButtonClick;
    private Action onUpdateButtonClick;

    private readonly List<KeyValuePair<Part, Coroutine>> slides = new List<KeyValuePair<Part, Coroutine>>();
    private Subject<UniRx.Unit> onPrepareAssetBundle;
    private int assetBundleGeneration;
    private Action tutorialTransition;

    public bool IsPrepared { get; private set; }
    public bool IsAssetBundleLoaded { get; private set; }
    public bool IsBackButtonClicked { get; private set; }
    public bool IsUsingFunctionFooter
    {
        get { return functionFooterMode != FunctionFooterMode.None; }
    }
    public bool IsUsingGuildSubHeader { get; protected set; }
    public string GuildSubHeaderText { get; protected set; }

    public virtual void Prepare()
    {
        Prepared();
        SlideInAll();
    }

    public virtual void Teardown()
    {
        SlideOutAll().Done(Disable);
    }

    /// <summary>
    /// 次のページに進む時(履歴に残る)
    /// </summary>
    public virtual void Pause()
    {
        OnPause();
        Teardown();
    }

    /// <summary>
    /// 履歴から戻ってきた時
    /// </summary>
    public virtual void Resume()
    {
        StopAllTweens();
        OnResume();
        Prepare();
    }

    protected virtual void OnPause()
    {
    }

    protected virtual void OnResume()
    {
    }

    public virtual void PrepareTutorial()
    {
        Prepare();
    }

    /// <summary>
    /// 閉じてよくなったら流れる(保存待ちなどは派生で)
    /// </summary>
    public virtual IObservable<UniRx.Unit> OnReadyTeardownAsObservable()
    {
        return Observable.Return(UniRx.Unit.Default);
    }

    /// <summary>
    /// 準備ができた。表示中のページにする
    /// </summary>
    protected void Prepared()
    {
        IsPrepared = true;
        Enable();
    }

    public void Enable()
    {
        var previous = current;
        current = this;
        IsBackTransition = false;
        gameObject.SetActive(true);

        if (previous != null && previous != this && !previous.gameObject.activeSelf && !stack.Contains(previous))
        {
            Destroy(previous.gameObject);
        }
    }

    // 同じオブジェクトの別のページが表示中・履歴にあれば、オブジェクトは残す
    public void Disable()
    {
        var pages = GetComponents<Page>();
        if (!pages.Any(page => page != this && page == current))
        {
            gameObject.SetActive(false);
        }

        if (!pages.Any(page => page == current || stack.Contains(page)))
        {
            Destroy(gameObject);
        }
    }

    #endregion

    #region Parts

    public void AddPart(GameObject target, Vector3 hiddenPosition, Vector3 shownPosition)
    {
        AddPart(new Part(target, hiddenPosition, shownPosition), true);
    }

    /// <summary>
    /// 部品を加える。hideNowなら今すぐ隠れた位置へ置く
    /// </summary>
    public void AddPart(Part part, bool hideNow)
    {
        parts.Add(part);
        if (hideNow)
        {
            part.Place(0f);
        }
    }

    public Promise SlideIn(Part part)
    {
        return Slide(part, 0f, 1f);
    }

    public Promise SlideOut(Part part)
    {
        return Slide(part, 1f, 0f);
    }

    public Promise SlideInAll()
    {
        UpdateNavigationPanels();
        return Deferred.When(parts.Select(part => SlideIn(part)).ToArray());
    }

    public Promise SlideOutAll()
    {
        return Deferred.When(parts.Select(part => SlideOut(part)).ToArray());
    }

    public void StopAllTweens()
    {
        foreach (var slide in slides)
        {
            StopCoroutine(slide.Value);
        }
        slides.Clear();
    }

    /// <summary>
    /// 対象のオブジェクトを動かしているスライドを止める
    /// </summary>
    public void StopTargetTweens(GameObject target)
    {
        foreach (var slide in slides.Where(slide => slide.Key.Target == target).ToArray())
        {
            StopCoroutine(slide.Value);
            slides.Remove(slide);
        }
    }

    private Promise Slide(Part part, float from, float to)
    {
        var deferred = new Deferred();
        if (part.Target == null || !gameObject.activeInHierarchy)
        {
            if (part.Target != null)
            {
                part.Place(to);
            }
            deferred.Resolve();
            return deferred;
        }

        var slide = new KeyValuePair<Part, Coroutine>();
        var coroutine = StartCoroutine(SlideCoroutine(part, from, to, () =>
        {
            slides.Remove(slide);
            deferred.Resolve();
        }));
        if (coroutine != null)
        {
            slide = new KeyValuePair<Part, Coroutine>(part, coroutine);
            slides.Add(slide);
        }
        return deferred;
    }

    private IEnumerator SlideCoroutine(Part part, float from, float to, Action completion)
    {
        float elapsed = 0f;
        part.Place(from);
        while (elapsed < SLIDE_SECONDS)
        {
            yield return null;
            if (part.Target == null)
            {
                break;
            }
            elapsed += Time.deltaTime;
            float t = Mathf.Clamp01(elapsed / SLIDE_SECONDS);
            t = 1f - (1f - t) * (1f - t);
            part.Place(Mathf.Lerp(from, to, t));
        }
        completion();
    }

    #endregion

    #region Asset bundle

    public IObservable<UniRx.Unit> OnPrepareAssetBundleAsObservable()
    {
        return onPrepareAssetBundle ?? (onPrepareAssetBundle = new Subject<UniRx.Unit>());
    }

    public Promise PrepareAssetBundle()
    {
        return PrepareAssetBundle(LoadingManager.Param.Default);
    }

    /// <summary>
    /// ページが使うアセットバンドルを取得する
    /// 取得する物はPrepareAssetBundleCoreで登録する
    /// </summary>
    public Promise PrepareAssetBundle(LoadingManager.Param loadingParam)
    {
        var deferred = new Deferred();
        int generation = ++assetBundleGeneration;
        IsAssetBundleLoaded = false;

        PrepareAssetBundleCore();

        Fetch(loadingParam).Done(() =>
        {
            if (generation != assetBundleGeneration || this == null)
            {
                return;
            }
            IsAssetBundleLoaded = true;
            if (onPrepareAssetBundle != null)
            {
                onPrepareAssetBundle.OnNext(UniRx.Unit.Default);
            }
            deferred.Resolve();
        });
        return deferred;
    }

    protected virtual void PrepareAssetBundleCore()
    {
    }

    /// <summary>
    /// 登録されたアセットバンドルを取得する
    /// </summary>
    protected virtual Promise Fetch(LoadingManager.Param loadingParam)
    {
        return resource.Fetch(loadingParam);
    }

    /// <summary>
    /// 取得中のアセットバンドルを待たずに閉じる(取得後の処理は行わない)
    /// </summary>
    public void ForceTeardownAssetBundle()
    {
        assetBundleGeneration++;
        IsAssetBundleLoaded = false;
    }

    #endregion

    #region Navigation

    public void UseHeader(HeaderPosition position)
    {
        headerPosition = position;
        usingGuildHeader = false;
        UpdateNavigationPanelsIfCurrent();
    }

    public void HideHeader()
    {
        UseHeader(HeaderPosition.Hidden);
    }

    public void UpdateHeader(HeaderPosition position)
    {
        headerPosition = position;
        HeaderObject.SetActive(position == HeaderPosition.Visible && !usingGuildHeader);
    }

    public void UseGuildHeader(bool isHideCurrency, Guild guild)
    {
        usingGuildHeader = true;
        guildHeaderHidesCurrency = isHideCurrency;
        headerGuild = guild;
        headerPosition = HeaderPosition.Visible;
        UpdateNavigationPanelsIfCurrent();
    }

    /// <summary>
    /// ギルドヘッダーの表示をギルドの今の内容に合わせる
    /// </summary>
    public void PrepareGuildHeader(Guild guild)
    {
        headerGuild = guild;
        UpdateNavigationPanelsIfCurrent();
    }

    public void UseFooter(FooterPosition position)
    {
        footerPosition = position;
        UpdateNavigationPanelsIfCurrent();
    }

    public void HideFooter()
    {
        UseFooter(FooterPosition.Hidden);
    }

    public void UpdateFooter(FooterPosition position)
    {
        footerPosition = position;
        FooterObject.SetActive(position == FooterPosition.Visible);
    }

    public void UseSubHeader()
    {
        UseSubHeader(subHeaderText);
    }

    public void UseSubHeader(string text)
    {
        usingSubHeader = true;
        subHeaderText = text;
        questSubHeaderType = null;
        IsUsingGuildSubHeader = false;
        UpdateNavigationPanelsIfCurrent();
    }

    public void HideSubHeader()
    {
        usingSubHeader = false;
        UpdateNavigationPanelsIfCurrent();
    }

    public void UpdateSubHeader(SubHeaderPosition position)
    {
        usingSubHeader = position == SubHeaderPosition.Visible;
        SubHeaderObject.SetActive(usingSubHeader);
    }

    public void UseGuildSubHeader(string text)
    {
        IsUsingGuildSubHeader = true;
        GuildSubHeaderText = text;
        usingSubHeader = false;
        UpdateNavigationPanelsIfCurrent();
    }

    public void UseQuestSubHeader(ChapterType chapterType)
    {
        questSubHeaderType = chapterType;
        usingSubHeader = false;
        UpdateNavigationPanelsIfCurrent();
    }

    public void HideQuestSubHeader()
    {
        questSubHeaderType = null;
        UpdateNavigationPanelsIfCurrent();
    }

    public void UseSubFooter()
    {
        usingSubFooter = true;
        UpdateNavigationPanelsIfCurrent();
    }

    public void HideSubFooter()
    {
        usingSubFooter = false;
        UpdateNavigationPanelsIfCurrent();
    }

    public void HideBackButton()
    {
        usingBackButton = false;
        UpdateNavigationPanelsIfCurrent();
    }

    public void UseFunctionFooter(FunctionFooterMode mode)
    {
        functionFooterMode = mode;
        functionFooterPosition = FunctionFooterPosition.Visible;
        UpdateNavigationPanelsIfCurrent();
    }

    public void UpdateFunctionFooter(FunctionFooterPosition position)
    {
        functionFooterPosition = position;
        FunctionFooterObject.SetActive(IsUsingFunctionFooter && position == FunctionFooterPosition.Visible);
    }

    public void UseSortButton(string text, Action onSortButtonClick)
    {
        sortButtonText = text;
        this.onSortButtonClick = onSortButtonClick;
        if (manager != null)
        {
            SortButtonLabel.text = text ?? string.Empty;
            sortLabelPage = this;
        }
        UpdateNavigationPanelsIfCurrent();
    }

    public void UseUpdateButton(Action onUpdateButtonClick)
    {
        this.onUpdateButtonClick = onUpdateButtonClick;
        UpdateNavigationPanelsIfCurrent();
    }

    public void UseBGM(string bgmName)
    {
        this.bgmName = bgmName;
        PrepareBGM(bgmName);
    }

    public void UseEventBgm(int chapterId)
    {
        UseBGM(PageBgm.EventByChapterId(chapterId));
    }

    public void UseBackground(string assetName, bool willBlur = true, bool opaque = true)
    {
        backgroundConfig = new BackgroundConfig
        {
            assetName = assetName,
            willBlur = willBlur,
            opaque = opaque
        };
        ShowBackground();
    }

    protected void UseBackground(ref BackgroundConfig config)
    {
        backgroundConfig = config;
        ShowBackground();
    }

    public void UseQuestBackground(bool willBlur)
    {
        UseQuestBackground(lastQuestChapterId, willBlur);
    }

    public void UseQuestBackground(Area area, bool willBlur = false)
    {
        UseQuestBackground(area.ChapterId, willBlur);
    }

    public void UseQuestBackground(int chapterId, bool willBlur = false)
    {
        lastQuestChapterId = chapterId;
        UseBackground(string.Format("Quest/BG{0}", chapterId), willBlur);
    }

    public void UseEventBackground(int chapterId)
    {
        UseEventBackground(string.Format("Quest/BG{0}", chapterId));
    }

    public void UseEventBackground(string backgroundName)
    {
        UseBackground(backgroundName, false);
    }

    public void UseRealmBackground(bool willBlur)
    {
        UseBackground("MyPage/RealmBG", willBlur);
    }

    private void ShowBackground()
    {
        if (string.IsNullOrEmpty(backgroundConfig.assetName))
        {
            return;
        }
        SingletonMonoBehaviour<BackgroundManager>.Instance.Show(backgroundConfig.assetName, backgroundConfig.willBlur, backgroundConfig.opaque);
    }

    private void UpdateNavigationPanelsIfCurrent()
    {
        if (current == this && manager != null)
        {
            UpdateNavigationPanels();
        }
    }

    /// <summary>
    /// ヘッダー・フッターなどをこのページの設定に合わせる
    /// </summary>
    public void UpdateNavigationPanels()
    {
        if (manager == null)
        {
            return;
        }

        HeaderObject.SetActive(headerPosition == HeaderPosition.Visible && !usingGuildHeader);
        var guildHeader = GuildHeaderObject;
        guildHeader.SetActive(headerPosition == HeaderPosition.Visible && usingGuildHeader);
        if (usingGuildHeader && headerGuild != null)
        {
            guildHeader.transform.Find("Name").GetComponent<UILabel>().text = headerGuild.Name;
            guildHeader.transform.Find("Coin").gameObject.SetActive(!guildHeaderHidesCurrency);
        }

        FooterObject.SetActive(footerPosition == FooterPosition.Visible);

        SubHeaderObject.SetActive(usingSubHeader);
        if (usingSubHeader)
        {
            SubHeaderLabel.text = subHeaderText ?? string.Empty;
            SortButton.gameObject.SetActive(onSortButtonClick != null);
            if (onSortButtonClick != null)
            {
                if (sortLabelPage != this)
                {
                    SortButtonLabel.text = sortButtonText ?? string.Empty;
                    sortLabelPage = this;
                }
                var onSort = onSortButtonClick;
                EventDelegate.Set(SortButton.onClick, () => onSort());
            }
            UpdateButton.gameObject.SetActive(onUpdateButtonClick != null);
            if (onUpdateButtonClick != null)
            {
                var onUpdate = onUpdateButtonClick;
                EventDelegate.Set(UpdateButton.onClick, () => onUpdate());
            }
        }

        var guildSubHeader = GuildSubHeaderObject;
        guildSubHeader.SetActive(IsUsingGuildSubHeader);
        if (IsUsingGuildSubHeader)
        {
            guildSubHeader.transform.Find("GuildSubHeader/Label").GetComponent<UILabel>().text = GuildSubHeaderText ?? string.Empty;
        }

        var questSubHeader = QuestSubHeaderObject;
        questSubHeader.SetActive(questSubHeaderType.HasValue);
        if (questSubHeaderType.HasValue)
        {
            questSubHeader.transform.Find("QuestSubHeader/Label").GetComponent<UILabel>().text = QuestTitle(questSubHeaderType.Value);
        }

        SubFooterObject.SetActive(usingSubFooter);
        if (usingSubFooter)
        {
            BackButtonObject.SetActive(usingBackButton && stack.Count > 0);
        }

        FunctionFooterObject.SetActive(IsUsingFunctionFooter && functionFooterPosition == FunctionFooterPosition.Visible);

        ShowBackground();
        PrepareBGM(bgmName);
    }

    private static string QuestTitle(ChapterType chapterType)
    {
        switch (chapterType)
        {
            case ChapterType.MainStory:
                return "メインストーリー";
            case ChapterType.SubStory:
                return "サブストーリー";
            case ChapterType.WeekQuest:
                return "曜日クエスト";
            case ChapterType.Event:
                return "イベント";
            case ChapterType.Multi:
                return "マルチ";
            case ChapterType.Limited:
                return "期間限定クエスト";
            default:
                return "クエスト選択";
        }
    }

    #endregion

    #region Tutorial

    /// <summary>
    /// チュートリアルでこのページの次の段階へ進む時の処理を登録する
    /// </summary>
    public void RegisterTransition<T>(Action<T> completion) where T : Page
    {
        tutorialTransition = () => completion(this as T);
    }

    /// <summary>
    /// チュートリアルを次の段階へ進める
    /// </summary>
    public void ProgressTutorialStep()
    {
        var transition = tutorialTransition;
        tutorialTransition = null;
        if (transition != null)
        {
            transition();
        }
    }

    #endregion
}
