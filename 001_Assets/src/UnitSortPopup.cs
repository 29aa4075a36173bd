/*
 * Popup that edits unit sort and filter settings held in two lazily created static objects, so
 * every popup instance shares the same settings. Create instantiates the prefab and a fresh
 * AsyncSubject. PrepareOnce loads the saved sort setting, wires the sort and filter buttons from
 * the Inspector arrays, and shows the sort tab. Button clicks write straight into the shared
 * settings. OK saves whichever settings report dirty, emits one change only if something was
 * saved, and completes the subject; Cancel reloads both settings, restores button states and
 * completes without emitting. Tab and view objects are found by path under "L5" on first access
 * and cached.
 */
using System;
using UnityEngine;
using System.Diagnostics;
using Debug = UnityEngine.Debug;
using UniRx;
using Object = UnityEngine.Object;

/**
 * ユニット図鑑ユニットソート
 */
public class UnitSortPopup : PopupComponent
{
    //------------------------------------------------
    // Inspectorで設定したオブジェクト
    //------------------------------------------------
    [SerializeField]
    UnitSortPopup.SortOrderButton[] sortOrderButtons;
    [SerializeField]
    UnitSortPopup.SortByButton[] sortByButtons;
    [SerializeField]
    UnitSortPopup.FilterBySpecButton[] filterBySpecButtons;
    [SerializeField]
    UnitSortPopup.FilterByRareButton[] filterByRareButtons;
    [SerializeField]
    UnitSortPopup.FilterByAttributeButton[] filterByAttributeButtons;
    [SerializeField]
    UnitSortPopup.FilterByRealmButton[] filterByRealmButtons;
    [SerializeField]
    UnitSortPopup.FilterByJobButton[] filterByJobButtons;

    //------------------------------------------------
    // 内部管理で使用するオブジェクト
    //------------------------------------------------
    private AsyncSubject<UniRx.Unit> onChange;
    /// <summary>
    /// Jagged array indexed first by filter group (0 to 4, as assigned in PrepareFilterOnce), then
    /// by the integer value of each button's key. The same index pair is passed to
    /// SettingFilters.GetFlag and ChangeFlag.
    /// </summary>
    private UIButton[][] filterButtons;

    //------------------------------------------------
    // プロパティ
    //------------------------------------------------
    public static UnitSortSetting SortSetting
    {
        get
        {
            // Created on first access and kept in a static field, so edits outlive a single popup
            // and are seen by every instance.
            if (sortSetting == null)
            {
                sortSetting = new UnitSortSetting();
            }
            return sortSetting;
        }
    }
    public static UnitFilterSetting FilterSetting
    {
        get
        {
            if (filterSetting == null)
            {
                filterSetting = new UnitFilterSetting();
            }
            return filterSetting;
        }
    }

    protected GameObject SortSettingViewObject
    {
        get
        {
            // Searched once by path under the active object named "L5" and cached in the field;
            // later reads return the cached object.
            return sortSettingViewObject ??
                   (sortSettingViewObject = GameObject.Find("L5").transform.Find("UnitSortPopup/PopUp/SortSettingView").gameObject);
        }
    }
    protected GameObject FilterSettingViewObject
    {
        get
        {
            return filterSettingViewObject ??
                   (filterSettingViewObject = GameObject.Find("L5").transform.Find("UnitSortPopup/PopUp/FilterSettingView").gameObject);
        }
    }
    protected GameObject FilterScrollViewObject
    {
        get
        {
            return filterScrollViewObject ??
            (filterScrollViewObject = GameObject.Find("L5").transform.Find("UnitSortPopup/PopUp/FilterSettingView/Scroll View").gameObject);
        }
    }
    protected GameObject FilterDetailObject
    {
        get
        {
            return filterDetailObject ??
                   (filterDetailObject = GameObject.Find("L5").transform.Find("UnitSortPopup/PopUp/FilterSettingView/Scroll View/FilterDetail").gameObject);
        }
    }
    protected GameObject FilterSelectAllObject
    {
        get
        {
            return filterSelectAllObject ??
                   (filterSelectAllObject = GameObject.Find("L5").transform.Find("UnitSortPopup/PopUp/FilterSettingView/SelectAllButton").gameObject);
        }
    }
    protected GameObject FilterClearAllObject
    {
        get
        {
            return filterClearAllObject ?? (filterClearAllObject = GameObject.Find("L5").transform.Find("UnitSortPopup/PopUp/FilterSettingView/ClearAllButton").gameObject);
        }
    }
    protected GameObject SortTabObject
    {
        get { return sortTabObject ?? (sortTabObject = GameObject.Find("L5").transform.Find("UnitSortPopup/PopUp/PopUpTab/SortTab").gameObject); }
    }
    protected GameObject FilterTabObject
    {
        get { return filterTabObject ?? (filterTabObject = GameObject.Find("L5").transform.Find("UnitSortPopup/PopUp/PopUpTab/FilterTab").gameObject); }
    }

    /**
     * インスタンス生成
     */
    public static UnitSortPopup Create()
    {
        // The popup is parented to the manager's L5 object, where the cached path lookups begin.
        UnitSortPopup pop = PopupComponent.PreparePopupPrefab<UnitSortPopup>("Units/Prefabs", "UnitSortPopup", Page.manager.L5Object);
        // AsyncSubject hands subscribers only its last value, and only once OnCompleted is called.
        // Subscribers therefore hear at most one change, when the popup closes.
        pop.onChange = new AsyncSubject<UniRx.Unit>();
        return pop;
    }

    protected override void PrepareOnce()
    {
        // Loaded before the sort buttons are prepared, so their enabled states reflect the saved
        // order and key.
        SortSetting.Load();
        PrepareSortOrderButtons(false);
        PrepareSortByButtons(false);
        // Must precede UpdateFilter, which iterates the filterButtons array built here.
        PrepareFilterOnce();
        UpdateFilter(true);

        // currentMode starts at None, so this first switch is never skipped by SwitchTab's early
        // return.
        SwitchTab(TabMode.Sort);

        //返却ボタン制御
        OnPrepareAsObservable().Subscribe(_ =>
        {
            // The back key is routed to cancel, so it discards edits like the Cancel button.
            this.SetBackKey(OnClickCancel);
        });
        OnOpenAsObservable().Subscribe(_ =>
        {
            // Refreshed on open; UpdateScrollBars does nothing unless the filter tab is current.
            UpdateScrollBars();
        });
    }

    //------------------------------------------------
    // タブ関係
    //------------------------------------------------

    /**
     * タブの切り替え
     */
    public void SwitchTab(TabMode mode)
    {
        // 現在のタブだったら戻る（処理が重いので）
        if (currentMode == mode)
        {
            return;
        }

        // ボタンの色を切り替え
        var isSort = (mode != TabMode.Filter);
        // The sort tab's button is found among its children, while the filter tab's button sits on
        // the object itself.
        ChangeButtonColor(SortTabObject.GetComponentInChildren<UIButton>(), isSort);
        ChangeButtonColor(FilterTabObject.GetComponent<UIButton>(), !isSort);

        // 一覧の表示切り替え
        SortSettingViewObject.SetActive(isSort);
        FilterSettingViewObject.SetActive(!isSort);

        // 現在のモード設定
        currentMode = mode;
    }

    /**
     * スクロールバーの大きさ更新
     */
    public void UpdateScrollBars()
    {
        // フィルターの場合のみ
        if (currentMode == TabMode.Filter)
        {
            UIScrollView uiScrollView = FilterScrollViewObject.GetComponentInChildren<UIScrollView>();
            uiScrollView.UpdateScrollbars();
        }
    }

    // tab mode definition
    public enum TabMode
    {
        None,
        Sort,
        Filter,
    }

    //------------------------------------------------
    // フィルター関係
    //------------------------------------------------

    /**
     * フィルターボタン
     */
    void OnClickFilterButtonCommon(int filterType, int filterNo)
    {
        // Toggles the flag. For example, a false flag at group 2, key 3 becomes true, and that
        // button turns white.
        var flag = !FilterSetting.SettingFilters.GetFlag(filterType, filterNo);
        FilterSetting.SettingFilters.ChangeFlag(filterType, filterNo, flag);
        ChangeButtonColor(filterButtons[filterType][filterNo], flag);
    }

    //------------------------------------------------
    // フィルター準備
    //------------------------------------------------

    /**
     * フィルター文字ボタンの準備
     */
    void PrepareTextFilterButtonFromMap(string parent, int target, FilterButtonBase[] map)
    {
        // Finds the group's container under FilterDetail by name; its UIGrid is repositioned once
        // the buttons are wired.
        var filterBySpecObject = FilterDetailObject.transform.FindGameObject(parent);
        var max = map.Length;
        // Sized to the button count, with each button stored at its key's integer value. Keys must
        // therefore cast to 0 through Length-1, one per button.
        filterButtons[target] = new UIButton[max];

        foreach (var xfb in map)
        {
            // ボタンの取得
            var but = xfb.GetButton();
            filterButtons[target][(int)xfb.GetKey()] = but;

            // ボタンの設定
            var del = new EventDelegate(this, "OnClickFilterButtonCommon");
            // The EventDelegate binds by method name to OnClickFilterButtonCommon. Parameter 0
            // carries the group index and parameter 1 the button's key.
            del.parameters[0].value = target;
            del.parameters[1].value = (int)xfb.GetKey();

            // ボタンのコールバック
            but.onClick.Add(del);
        }

        // Repositioned after setup so the grid lays out the buttons it now holds.
        var table = filterBySpecObject.GetComponentInChildren<UIGrid>();
        table.Reposition();
    }

    /**
     * フィルター系の初回だけ
     */
    public void PrepareFilterOnce()
    {
        // Five groups, with indices 0 to 4 fixed by the calls below.
        filterButtons = new UIButton[5][];

        // スペック
        PrepareTextFilterButtonFromMap("FilterBySpec", 0, filterBySpecButtons);

        // レアリティ
        PrepareTextFilterButtonFromMap("FilterByRare", 1, filterByRareButtons);

        // 属性
        PrepareTextFilterButtonFromMap("FilterByAttribute", 2, filterByAttributeButtons);

        // レルム
        PrepareTextFilterButtonFromMap("FilterByRealm", 3, filterByRealmButtons);

        // ジョブ
        PrepareTextFilterButtonFromMap("FilterByJob", 4, filterByJobButtons);

        //スクロールバーの位置を初期化しておく
        var scrollview = FilterScrollViewObject.GetComponentInChildren<UIScrollView>();
        // Starts the filter list scrolled to the top.
        scrollview.MovePositionY(0);
    }

    /**
     * フィルターの表示更新
     */
    public void UpdateFilter(bool instant = false)
    {
        // Recolours every filter button from the shared flags; instant applies the colour without
        // waiting for a tween.
        var max = filterButtons.Length;

        for (int i = 0; i < max; i++)
        {
            var max2 = filterButtons[i].Length;
            for (int j = 0; j < max2; j++)
            {
                ChangeButtonColor(filterButtons[i][j], FilterSetting.SettingFilters.GetFlag(i, j), instant);
            }
        }
    }

    //------------------------------------------------
    // ボタン類コールバック
    //------------------------------------------------

    /**
     * OnChangeの取得
     */
    public IObservable<UniRx.Unit> OnChangeAsObservable()
    {
        // Subscribers receive at most one value, emitted only by OnClickOk.
        return onChange.AsObservable();
    }

    /**
     * タブ変更
     */
    public void OnClickTab(GameObject tab)
    {
        // ソートかー
        if (tab == SortTabObject)
        {
            SwitchTab(TabMode.Sort);
        }
        else
        {
            SwitchTab(TabMode.Filter);
        }
    }
    /**
     * 全切り替えボタン
     */
    public void OnClickSelectAll(GameObject tab)
    {
        // なーかー
        if (tab == FilterSelectAllObject)
        {
            FilterSetting.SettingFilters.ResetAllFilter(true);
        }
        else
        {
            FilterSetting.SettingFilters.ResetAllFilter(false);
        }
        UpdateFilter();
    }

    /**
     * OK押下
     */
    public void OnClickOk()
    {
        // Each setting is saved only if dirty; the change is emitted once if either was saved.
        var isDirty = false;
        if (FilterSetting.SettingFilters.IsDirty)
        {
            FilterSetting.Save();
            isDirty = true;
        }
        if (SortSetting.IsDirty)
        {
            SortSetting.Save();
            isDirty = true;
        }

        if (isDirty)
        {
            onChange.OnNext(UniRx.Unit.Default);
        }
        // Completes even without a value, so subscribers always learn the popup has finished.
        onChange.OnCompleted();
        Close();
    }

    /**
     * Cancel押下
     */
    public void OnClickCancel()
    {
        // Clicks wrote directly into the shared settings, so reloading discards them. onlystate
        // true skips re-registering click handlers.
        SortSetting.Load();
        PrepareSortOrderButtons(true);
        PrepareSortByButtons(true);

        FilterSetting.Load();
        UpdateFilter(true);
        // Completing without OnNext means subscribers receive no change value.
        onChange.OnCompleted();
        Close();
    }

    [Serializable]
    public class SortButton<TKey>
    {
        public TKey key;
        public UIButton button;

        public void SetOnClick(Action<TKey> onClick)
        {
            // Captures this button's key so the shared handler knows which option was chosen.
            button.SetOnClick(() => onClick(key));
        }
    }

    [Serializable]
    public class SortOrderButton : SortButton<UnitSortOrder>
    {
    }

    [Serializable]
    public class SortByButton : SortButton<UnitSortBy>
    {
    }

    /// <summary>
    /// Non-generic base lets buttons keyed by different enums go through one preparation method;
    /// the boxed key from GetKey is cast to int where used.
    /// </summary>
    public abstract class FilterButtonBase
    {
        public abstract System.Object GetKey();

        public abstract UIButton GetButton();
    }

    [Serializable]
    public class FilterButton<TKey> : FilterButtonBase
    {
        public TKey key;
        public UIButton button;

        public override System.Object GetKey()
        {
            return key;
        }

        public override UIButton GetButton()
        {
            return button;
        }
    }

    [Serializable]
    public class FilterBySpecButton : FilterButton<UnitFilterBySpec>
    {
    }

    [Serializable]
    public class FilterByRareButton : FilterButton<UnitFilterByRare>
    {
    }

    [Serializable]
    public class FilterByAttributeButton : FilterButton<UnitFilterByAttribute>
    {
    }

    [Serializable]
    public class FilterByRealmButton : FilterButton<UnitFilterByRealm>
    {
    }

    [Serializable]
    public class FilterByJobButton : FilterButton<UnitFilterByJob>
    {
    }

    //------------------------------------------------
    // 各種設定
    //------------------------------------------------

    private void PrepareSortOrderButtons(bool onlystate = false)
    {
        // With onlystate true, as Cancel passes, handler registration and greying are skipped and
        // only the selected order is reapplied.
        if (!onlystate)
        {

            foreach (var sortOrderButton in sortOrderButtons)
            {
                sortOrderButton.SetOnClick(OnClickSortOrder);
                ChangeButtonColor(sortOrderButton.button, false, true);
            }
        }

        // Reapplies the stored order, which disables that option's button.
        OnClickSortOrder(SortSetting.SortOrder);
    }

    private void PrepareSortByButtons(bool onlystate = false)
    {
        if (!onlystate)
        {
            foreach (var sortByButton in sortByButtons)
            {
                sortByButton.SetOnClick(OnClickSortBy);
                ChangeButtonColor(sortByButton.button, false, true);
            }
        }

        OnClickSortBy(SortSetting.SortBy);
    }

    private void OnClickSortOrder(UnitSortOrder sortOrder)
    {
        SortSetting.SortOrder = sortOrder;

        foreach (var sortOrderButton in sortOrderButtons)
        {
            // The selected option's button is disabled and all others enabled, so the current
            // choice cannot be clicked again.
            var is_active = sortOrderButton.key != SortSetting.SortOrder;
            sortOrderButton.button.isEnabled = is_active;
        }
    }

    private void OnClickSortBy(UnitSortBy sortBy)
    {
        SortSetting.SortBy = sortBy;

        foreach (var sortByButton in sortByButtons)
        {
            // Same rule as sort order: only the button matching the stored sort key is disabled.
            var is_active = sortByButton.key != SortSetting.SortBy;
            sortByButton.button.isEnabled = is_active;
        }
    }

    /// <summary>
    /// Sets default, hover and pressed to white when active and gray otherwise, then resets to the
    /// Normal state. instant additionally forces UpdateColor so the colour shows at once.
    /// </summary>
    private static void ChangeButtonColor(UIButton button, bool is_active, bool instant = false)
    {
        if (is_active)
        {
            button.defaultColor = Color.white;
            button.hover = Color.white;
            button.pressed = Color.white;
        }
        else
        {
            button.defaultColor = Color.gray;
            button.hover = Color.gray;
            button.pressed = Color.gray;
        }
        button.SetState(UIButtonColor.State.Normal, true);

        if (instant)
        {
            button.UpdateColor(true);
        }
    }

    // 設定
    public static UnitSortSetting sortSetting;
    public static UnitFilterSetting filterSetting;
    private GameObject sortSettingViewObject;
    private GameObject filterSettingViewObject;
    private GameObject filterScrollViewObject;
    private GameObject filterDetailObject;
    private GameObject filterSelectAllObject;
    private GameObject filterClearAllObject;
    private GameObject sortTabObject;
    private GameObject filterTabObject;
    /// <summary>
    /// None keeps the first SwitchTab call from returning early.
    /// </summary>
    private TabMode currentMode = TabMode.None;
}
