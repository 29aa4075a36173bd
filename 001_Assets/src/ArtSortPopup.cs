/*
 * Popup with Sort and Filter tabs for ordering and narrowing a unit list. The sort and filter
 * settings live in static, lazily created objects, so they outlast any one popup; the buttons edit
 * the sort setting and the filter SettingFilters copy directly. OK saves whatever is dirty, sends
 * one change signal and completes onChange; Cancel reloads both settings, restores the button
 * states and completes without a signal. Create must be used to open it so that onChange exists
 * before either button is pressed.
 */
using UnityEngine;
using System;
using UniRx;

public class ArtSortPopup : PopupComponent
{
    /// <summary>
    /// Pairs a key with a button; a click hands that key to the registered handler.
    /// </summary>
    [Serializable]
    public class SortButton<TKey>
    {
        public TKey key;
        public UIButton button;

        public void SetOnClick(Action<TKey> onClick)
        {
            button.SetOnClick(() => onClick(key));
        }
    }

    [Serializable]
    public class SortOrderButton : SortButton<ArtSortOrder>
    {
    }

    [Serializable]
    public class SortByButton : SortButton<ArtSortBy>
    {
    }

    /// <summary>
    /// Non-generic base so filter button arrays of different enum types can go through one setup
    /// method.
    /// </summary>
    public abstract class FilterButtonBase
    {
        public abstract object GetKey();
        public abstract UIButton GetButton();
    }

    [Serializable]
    public class FilterButton<TKey> : FilterButtonBase
    {
        public TKey key;
        public UIButton button;

        /// <summary>
        /// Returns the key boxed; callers unbox it to int, which works only when TKey is int or an
        /// int-backed enum.
        /// </summary>
        public override object GetKey()
        {
            return key;
        }
        
        public override UIButton GetButton()
        {
            return button;
        }
    }

    [Serializable]
    public class FilterByRareButton : FilterButton<ArtFilterByRare>
    {
    }
        
    [Serializable]
    public class FilterByAttributeButton : FilterButton<ArtFilterByAttribute>
    {
    }

    [Serializable]
    public class FilterByJobButton : FilterButton<ArtFilterByJob>
    {
    }

    [Serializable]
    public class FilterByBaseEffectButton : FilterButton<ArtFilterByBaseEffect>
    {
    }

    public enum TabMode
    {
        None,
        Sort,
        Filter,
    }

    [SerializeField] SortOrderButton[] sortOrderButtons;
    [SerializeField] SortByButton[] sortByButtons;

    [SerializeField] FilterByRareButton[] filterByRareButtons;
    [SerializeField] FilterByAttributeButton[] filterByAttributeButtons;
    [SerializeField] FilterByJobButton[] filterByJobButtons;
    [SerializeField] FilterByBaseEffectButton[] filterByBaseEffectButtons;

    /// <summary>
    /// As an AsyncSubject it delivers only its last value and only on OnCompleted, so subscribers
    /// get at most one change signal, when the popup closes.
    /// </summary>
    private AsyncSubject<UniRx.Unit> onChange;
    /// <summary>
    /// Indexed by [ArtFilter group][enum value], matching the flag layout in ArtFilterSetting so
    /// one index pair addresses both a button and its flag.
    /// </summary>
    private UIButton[][] filterButtons;

    /// <summary>
    /// Static, so every popup shares the same settings and choices survive closing.
    /// </summary>
    public static ArtSortSetting sortSetting = null;
    public static ArtSortSetting SortSetting
    {
        get
        {
            if (sortSetting == null)
            {
                sortSetting = new ArtSortSetting();
            }
            return sortSetting;
        }
    }
    public static ArtFilterSetting filterSetting = null;
    public static ArtFilterSetting FilterSetting
    {
        get
        {
            if (filterSetting == null)
            {
                filterSetting = new ArtFilterSetting();
            }
            return filterSetting;
        }
    }

	GameObject sortSettingViewObject;
    protected GameObject SortSettingViewObject
    {
        // Resolved once by path under the scene object "L5" and cached; the lookup depends on the
        // popup existing there with these child names.
        get { return sortSettingViewObject ?? (sortSettingViewObject = GameObject.Find("L5").transform.Find("ArtSortPopup/PopUp/SortSettingView").gameObject); }
    }

	GameObject filterSettingViewObject;
    protected GameObject FilterSettingViewObject
    {
        get { return filterSettingViewObject ?? (filterSettingViewObject = GameObject.Find("L5").transform.Find("ArtSortPopup/PopUp/FilterSettingView").gameObject); }
    }

	GameObject filterScrollViewObject;
    protected GameObject FilterScrollViewObject
    {
        get { return filterScrollViewObject ?? (filterScrollViewObject = GameObject.Find("L5").transform.Find("ArtSortPopup/PopUp/FilterSettingView/Scroll View").gameObject); }
    }

	GameObject filterDetailObject;
    protected GameObject FilterDetailObject
    {
        get { return filterDetailObject ?? (filterDetailObject = GameObject.Find("L5").transform.Find("ArtSortPopup/PopUp/FilterSettingView/Scroll View/FilterDetail").gameObject); }
    }

	GameObject filterSelectAllObject;
    protected GameObject FilterSelectAllObject
    {
        get { return filterSelectAllObject ?? (filterSelectAllObject = GameObject.Find("L5").transform.Find("ArtSortPopup/PopUp/FilterSettingView/SelectAllButton").gameObject); }
    }

	GameObject filterClearAllObject;
    protected GameObject FilterClearAllObject
    {
        get { return filterClearAllObject ?? (filterClearAllObject = GameObject.Find("L5").transform.Find("ArtSortPopup/PopUp/FilterSettingView/ClearAllButton").gameObject); }
    }

	GameObject sortTabObject;
    protected GameObject SortTabObject
    {
        get { return sortTabObject ?? (sortTabObject = GameObject.Find("L5").transform.Find("ArtSortPopup/PopUp/PopUpTab/SortTab").gameObject); }
    }

	GameObject filterTabObject;
    protected GameObject FilterTabObject
    {
        get { return filterTabObject ?? (filterTabObject = GameObject.Find("L5").transform.Find("ArtSortPopup/PopUp/PopUpTab/FilterTab").gameObject); }
    }

    public static ArtSortPopup Create()
    {
        var popup = PreparePopupPrefab<ArtSortPopup>("Units/Prefabs", "ArtSortPopup", Page.manager.L5Object);
        // Each popup gets a fresh subject because the previous one is completed on close.
        popup.onChange = new AsyncSubject<UniRx.Unit>();
        return popup;
    }

    /// <summary>
    /// PrepareFilterOnce must run before UpdateFilter, which walks the filterButtons it builds.
    /// </summary>
    protected override void PrepareOnce()
    {
        SortSetting.Load();
        PrepareSortOrderButtons();
        PrepareSortByButtons();
        PrepareFilterOnce();
        UpdateFilter(true);

        // currentMode starts as None, so this first switch is always applied.
        SwitchTab(TabMode.Sort);

        OnPrepareAsObservable().Subscribe(_ =>
        {
            SetBackKey(() => OnClickCancel());
        });
        OnOpenAsObservable().Subscribe(_ =>
        {
            UpdateScrollBars();
        });
    }

    private TabMode currentMode = TabMode.None;

    public void SwitchTab(TabMode mode)
    {
        // Clicking the tab that is already active changes nothing.
        if (currentMode == mode)
        {
            return;
        }
        // Any mode other than Filter, None included, shows the sort view.
        var isSort = (mode != TabMode.Filter);
        ChangeButtonColor(SortTabObject.GetComponentInChildren<UIButton>(), isSort);
        ChangeButtonColor(FilterTabObject.GetComponent<UIButton>(), !isSort);
        SortSettingViewObject.SetActive(isSort);
        FilterSettingViewObject.SetActive(!isSort);
        currentMode = mode;
    }

    public void UpdateScrollBars()
    {
        if(currentMode == TabMode.Filter) {
            var scrollView = FilterScrollViewObject.GetComponentInChildren<UIScrollView>();
            scrollView.UpdateScrollbars();
        }
    }

    /// <summary>
    /// Called through an NGUI EventDelegate with the group and index stored as parameters; toggles
    /// that flag in the editing copy and turns the button white when on, gray when off.
    /// </summary>
    private void OnClickFilterButtonCommon(int filterType, int filterNo)
    {
        var isOn = !FilterSetting.SettingFilters.GetFlag(filterType, filterNo);
        FilterSetting.SettingFilters.ChangeFlag(filterType, filterNo, isOn);
        ChangeButtonColor(filterButtons[filterType][filterNo], isOn);
    }

    private void PrepareTextFilterButtonFromMap(string parent, int target ,FilterButtonBase[] map) {
        var targetGameObject = FilterDetailObject.transform.FindGameObject(parent);
        var buttonAmounts = map.Length;
        // Sized by button count but indexed by key value, so keys must run from 0 to count-1
        // without gaps.
        filterButtons[target] = new UIButton[buttonAmounts];

        foreach(var filterButton in map) {
            UIButton button = filterButton.GetButton();
            filterButtons[target][(int)filterButton.GetKey()] = button;

            // The delegate binds by method name, with parameter 0 the group and 1 the flag index,
            // so renaming the handler or reordering its parameters breaks this wiring.
            EventDelegate ed = new EventDelegate(this, "OnClickFilterButtonCommon");
            ed.parameters[0].value = target;
            ed.parameters[1].value = (int)filterButton.GetKey();
            button.onClick.Add(ed);
        }
        {
            // The group's grid is laid out again once its buttons are wired.
            UIGrid grid = targetGameObject.GetComponentInChildren<UIGrid>();
            grid.Reposition();
        }
    }

    public void PrepareFilterOnce()
    {
        filterButtons = new UIButton[ArtFilter.Count][];
        PrepareTextFilterButtonFromMap("FilterByRare", ArtFilter.Rare, filterByRareButtons);
        PrepareTextFilterButtonFromMap("FilterByAttribute", ArtFilter.Attribute, filterByAttributeButtons);
        PrepareTextFilterButtonFromMap("FilterByJob", ArtFilter.Job, filterByJobButtons);
        PrepareTextFilterButtonFromMap("FilterByBaseEffect", ArtFilter.BaseEffect, filterByBaseEffectButtons);

        var scrollView = FilterScrollViewObject.GetComponentInChildren<UIScrollView>();
        // Starts the filter list scrolled to the top.
        scrollView.MovePositionY(0f);
    }

    /// <summary>
    /// Recolors every filter button from SettingFilters; instant also forces the color to apply at
    /// once through UpdateColor.
    /// </summary>
    public void UpdateFilter(bool instant = false)
    {
        for (int filterLength = filterButtons.Length, filter = 0; filter < filterLength; filter++)
        {
            for (int butLength = filterButtons[filter].Length, no = 0; no < butLength; no++)
            {
                ChangeButtonColor(filterButtons[filter][no], FilterSetting.SettingFilters.GetFlag(filter, no), instant);
            }
        }
    }

    public IObservable<UniRx.Unit> OnChangeAsObservable()
    {
        return onChange.AsObservable();
    }

    // タブボタンのイベントハンドラ
    public void OnClickTab(GameObject tab)
    { 
        // Anything other than the sort tab object selects the Filter tab.
        if (tab == SortTabObject)
            SwitchTab(TabMode.Sort);
        else
            SwitchTab(TabMode.Filter);
    }

    // 全選択ボタンのイベントハンドラ
    public void OnClickSelectAll(GameObject tab)
    {
        // One handler serves both buttons: the select-all object sets every flag, any other clears
        // them all.
        if (tab == FilterSelectAllObject)
            FilterSetting.SettingFilters.ResetAllFilter(true);
        else
            FilterSetting.SettingFilters.ResetAllFilter(false);
        UpdateFilter();
    }

    // OKボタンのイベントハンドラ
    public void OnClickOk()
    {
        // Only dirty settings are saved, and a single signal is sent even if both changed.
        var change = false;
        if (FilterSetting.SettingFilters.IsDirty)
        {
            FilterSetting.Save();
            change = true;
        }
        if (SortSetting.IsDirty)
        {
            SortSetting.Save();
            change = true;
        }
        if (change)
        {
            onChange.OnNext(UniRx.Unit.Default);
        }
        // Completion happens on every OK, which is when subscribers receive the signal, if one was
        // sent.
        onChange.OnCompleted();
        Close();
    }

    // キャンセルボタンのイベントハンドラ
    public void OnClickCancel()
    {
        // onlystate true reapplies the button states from the reloaded settings without adding
        // click handlers a second time.
        SortSetting.Load();
        PrepareSortOrderButtons(true);
        PrepareSortByButtons(true);
        
        FilterSetting.Load();
        UpdateFilter(true);
        
        onChange.OnCompleted();
        Close();
    }

    /// <summary>
    /// On first setup, registers handlers and grays every button, then selecting the stored order
    /// disables its button.
    /// </summary>
    private void PrepareSortOrderButtons(bool onlystate = false)
    {
        if(!onlystate)
        {
            foreach (var button in sortOrderButtons)
            {
                button.SetOnClick(OnClickSortOrder);
                ChangeButtonColor(button.button, false, true);
            }
        }
        OnClickSortOrder(SortSetting.SortOrder);
    }

    private void PrepareSortByButtons(bool onlystate = false)
    {
        if(!onlystate)
        {
            foreach (var button in sortByButtons)
            {
                button.SetOnClick(OnClickSortBy);
                ChangeButtonColor(button.button, false, true);
            }
        }
        OnClickSortBy(SortSetting.SortBy);
    }

    /// <summary>
    /// Buttons whose key matches the chosen order are disabled and the rest enabled, so the current
    /// choice cannot be clicked again.
    /// </summary>
    private void OnClickSortOrder(ArtSortOrder sortOrder)
    {
        SortSetting.SortOrder = sortOrder;
        foreach (var button in sortOrderButtons)
        {
            var isEnable = (button.key != SortSetting.SortOrder);
            button.button.isEnabled = isEnable;
        }
    }

    /// <summary>
    /// Same as OnClickSortOrder, for the sort key.
    /// </summary>
    private void OnClickSortBy(ArtSortBy sortBy)
    {
        SortSetting.SortBy = sortBy;
        foreach (var button in sortByButtons)
        {
            var isEnable = (button.key != SortSetting.SortBy);
            button.button.isEnabled = isEnable;
        }
    }



    /// <summary>
    /// All three color states are set alike, white for active and gray for inactive, then the
    /// button is put back into its Normal state.
    /// </summary>
    private static void ChangeButtonColor(UIButton button, bool is_active, bool instant=false)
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
}
