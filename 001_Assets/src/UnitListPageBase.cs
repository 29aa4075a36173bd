/*
 * Builds a scrollable grid of unit items for a page and keeps it in step with the player's units.
 * Prepare fetches units and snapshots them into UnitList. It lets subclasses set up the footer and
 * sort, then waits for PrepareAssetBundle. On the first call it creates one item per unit; on
 * later calls it destroys items for units that are gone and adds items for new ones. Items live in
 * a map keyed by unit. RefleshDisplayUnitList filters and sorts them with the current filter and
 * sort settings and pushes the result into a reactive property, whose subscriber rebuilds the
 * grid, scroll view and active switcher. Subclasses supply click handling and may enable a remove
 * icon placed first in the grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

/// <summary>
/// ユニット一覧ページの基盤
/// </summary>
public abstract class UnitListPageBase : Page
{
    [SerializeField]
    protected UISimpleGrid grid;

    [SerializeField]
    protected ScrollViewItemActiveSwitcher itemActiveSwitcher;

    [SerializeField]
    protected UIScrollView scrollView;

    [SerializeField]
    protected UIScrollBar scrollBar;

    [SerializeField]
    protected UILabel messageLebel;

    [SerializeField]
    protected UILabel countTitleLabel;

    [SerializeField]
    protected UILabel countLabel;

    /// <summary>
    /// Created in Prepare only when CanRemove is true; when present, OnDisplayUnitListUpdate
    /// inserts it as the first widget of the grid.
    /// </summary>
    protected UIWidget unitListRemoveIcon;

    /// <summary>
    /// Loaded from Resources on the first PrepareUnitListItems call and reused afterwards.
    /// </summary>
    private GameObject unitListItemPrefab;

    protected UnitSortSettingBase CurrentSortSetting { get; set; }
    protected UnitFilterSettingBase CurrentFilterSetting { get; set; }
    protected virtual string BackgroundPath { get { return "MyPage/UnitBG"; } }
    protected virtual string CountTitleLabelText { get { return "所持ユニット数"; } }
    /// <summary>
    /// Shows the displayed (filtered) count over the player's maximum. For example, 12 items
    /// passing the filter with MaxUnit 100 gives "12/100".
    /// </summary>
    protected virtual string CountLabelText { get { return string.Format("{0}/{1}", DisplayUnitCount, SingletonMonoBehaviour<UserService>.Instance.Player.MaxUnit); } }

    protected List<Unit> UnitList { get; private set; }
    protected Dictionary<Unit, UnitListItem> UnitListItemMap { get { return unitListItemMap; } }
    protected List<UnitListItem> DisplayUnitListItemList { get { return displayUnitListItemList.Value; } }
    protected int DisplayUnitCount { get { return displayUnitListItemList.Value.Count; } }
    protected virtual bool CanRemove { get { return false; } }

    /// <summary>
    /// Holds one item GameObject per unit. Entries persist across Prepare calls, so existing items
    /// are reused and only differences are created or destroyed.
    /// </summary>
    private Dictionary<Unit, UnitListItem> unitListItemMap = new Dictionary<Unit, UnitListItem>();
    /// <summary>
    /// Starts with an empty list, so DisplayUnitCount is 0 before the first refresh; assigning
    /// Value notifies subscribers.
    /// </summary>
    private UniRx.ReactiveProperty<List<UnitListItem>> displayUnitListItemList
        = new UniRx.ReactiveProperty<List<UnitListItem>>(new List<UnitListItem>());

    /// <summary>
    /// ユニット一覧ページの準備
    /// </summary>
    public override void Prepare()
    {
        UseBackground(BackgroundPath);


        // The null check keeps later Prepare calls from creating a second icon.
        if (CanRemove && unitListRemoveIcon == null)
        {
            PrepareUnitListRemoveIcon();
        }

        // The nested callbacks fix the order: UnitList is snapshotted before items are built, and
        // the subscription exists before the first RefleshDisplayUnitList pushes a list to lay
        // out.
        FetchUnits()
            .Done(() =>
            {
                // ユニット一覧の用意
                PrepareUnitList();

                PrepareFunctionFooter();
                PrepareSort();

                // 初回のみの色々
                if (!IsPrepared)
                {
                    // The one-time block runs only before Prepared() has been called. A
                    // ReactiveProperty delivers its current value on subscribe, so the
                    // subscription below immediately lays out the initial empty list (plus the
                    // remove icon, if any).
                    PreparePageView();

                    // 表示ユニット一覧の更新を購読
                    displayUnitListItemList.Subscribe(list =>
                    {
                        OnDisplayUnitListUpdate(list);
                    });

                }

                // ユニット一覧で使用するアセットバンドルの準備
                PrepareAssetBundle()
                    .Done(() =>
                    {
                        // ユニットリストに表示するアイテムの準備
                        if (IsPrepared)
                        {
                            // On repeat visits the item map already exists, so only the difference
                            // against the freshly taken unit list is applied.
                            RefleshUnitListItems();
                        }
                        else
                        {
                            PrepareUnitListItems();
                        }

                        // Prepared is called before enabling, so any later Prepare takes the
                        // refresh branch and skips the one-time setup.
                        Prepared(); Enable(); OnPageEnable();
                    });
            });
    }

    /// <summary>
    /// ページの見た目を整える 初回のみ
    /// </summary>
    protected virtual void PreparePageView()
    {
    }

    /// <summary>
    /// フッターやフッター付属UIを生成
    /// </summary>
    protected virtual void PrepareFunctionFooter()
    {
    }

    /// <summary>
    /// ソートの準備
    /// </summary>
    protected virtual void PrepareSort()
    {
    }

    /// <summary>
    /// Prepare waits on the returned deferred before reading units.
    /// </summary>
    protected virtual Promises.Deferred FetchUnits()
    {
        return SingletonMonoBehaviour<UserService>.Instance.FetchAllUnits();
    }

    private void PrepareUnitList()
    {
        UnitList = PrepareUnitListCore();
    }

    /// <summary>
    /// Default is every unit in the user's map, in the dictionary's enumeration order; display
    /// order comes later from CompareUnit.
    /// </summary>
    protected virtual List<Unit> PrepareUnitListCore()
    {
        return SingletonMonoBehaviour<UserService>.Instance.UnitMap.Values.ToList();
    }

    /// <summary>
    /// ユニットリストで表示するアイテムを用意
    /// </summary>
    private void PrepareUnitListItems()
    {
        if (unitListItemPrefab == null)
        {
            unitListItemPrefab = Resources.Load<GameObject>("Units/Prefabs/UnitListItem");
        }

        Transform gridTransform = grid.transform;
        foreach (Unit unit in UnitList)
        {
            // Units already mapped keep their GameObject; only new ones instantiate the prefab
            // under the grid.
            if (!unitListItemMap.ContainsKey(unit))
            {
                GameObject obj = GameObjectUtil.AddChild(unitListItemPrefab, gridTransform, Vector3.zero, true, false);
                UnitListItem item = obj.GetComponent<UnitListItem>();

                unitListItemMap.Add(unit, item);
            }
            // Runs for every unit, new or existing, so each item is re-prepared with current data
            // and its click handler.
            PrepareUnitListItem(unitListItemMap[unit], unit);
        }

        // 新しく構築されたList<UnitListItem>を作る
        RefleshDisplayUnitList();
    }

    /// <summary>
    /// リストの再構築を行う
    /// </summary>
    protected void RefleshUnitListItems()
    {
        // A new snapshot is taken first, so the key difference compares the map against current
        // units. ToArray materialises that difference before DestroyUnitListItemCore removes
        // entries from the map being enumerated.
        PrepareUnitList();

        // 比較して消す
        DestroyUnitListItems(unitListItemMap.Keys.Except(UnitList).ToArray());

        // リストに増えているものを加える
        PrepareUnitListItems();
    }

    /// <summary>
    /// リストに表示するアイテムのリストを破棄
    /// </summary>
    protected virtual void DestroyUnitListItems(IList<Unit> unitList)
    {
        foreach (Unit i in unitList)
        {
            DestroyUnitListItemCore(i);
        }
    }

    private void DestroyUnitListItemCore(Unit unit)
    {
        // The indexer throws KeyNotFoundException for a unit with no item; RefleshUnitListItems
        // passes only keys taken from the map.
        UnitListItem item = UnitListItemMap[unit];

        Destroy(item.gameObject);
        // The map entry is removed at once, so later refreshes no longer visit the destroyed item.
        UnitListItemMap.Remove(unit);
    }

    /// <summary>
    /// ユニットリストで表示するアイテムを用意
    /// </summary>
    protected virtual void PrepareUnitListItem(UnitListItem unitListItem, Unit unit)
    {
        unitListItem.Prepare(unit);
        // Assigned rather than added, so re-preparing an existing item replaces its handler
        // instead of stacking another.
        unitListItem.onClickDelegate = OnUnitListItemClick;
    }
    protected abstract void OnUnitListItemClick(UnitListItem unitListItem);

    private void PrepareUnitListRemoveIcon()
    {
        GameObject prefab = Resources.Load<GameObject>("Units/Prefabs/UnitListRemoveIcon");
        // Parented to the grid like the unit items, so the grid lays it out as a cell.
        GameObject obj = GameObjectUtil.AddChild(prefab, grid.transform, Vector3.zero, true, true);

        unitListRemoveIcon = obj.GetComponent<UIWidget>();
        UIButton button = unitListRemoveIcon.GetComponent<UIButton>();
        EventDelegate.Add(button.onClick, OnRemoveIconClick);
    }
    protected abstract void OnRemoveIconClick();

    protected virtual void OnPrepareAssetBundle()
    {
    }

    /// <summary>
    /// ページ有効化時の処理
    /// </summary>
    protected virtual void OnPageEnable()
    {
        SlideInAll().Done(() =>
        {
            SingletonMonoBehaviour<PerformanceService>.Instance.WasteEnergy(this);
        });
    }

    /// <summary>
    /// 一覧が更新された時に呼び出す
    /// </summary>
    protected virtual void OnDisplayUnitListUpdate(List<UnitListItem> list)
    {
        List<UIWidget> widgetList = list.Select(i => i.GetComponent<UIWidget>()).ToList();
        if (CanRemove)
        {
            widgetList.Insert(0, unitListRemoveIcon);
        }

        RefleshListUIComponents(widgetList);
    }

    protected void RefleshListUIComponents(List<UIWidget> list)
    {
        // The grid is reinitialised with transforms in list order, so the sort applied in
        // RefleshDisplayUnitList decides the layout; the scroll view then resets to its start
        // position.
        grid.Initialize(list.Select(i => i.transform).ToList());
        scrollView.ResetPosition();
        itemActiveSwitcher.Prepare(list);
    }

    // ソートとフィルターを適用
    protected void RefleshDisplayUnitList()
    {
        // ユニットのソートとフィルター
        var list = new List<UnitListItem>();
        // Every mapped item is visited. Items that fail the filter are deactivated and moved to
        // the grid origin.
        foreach (UnitListItem unitListItem in UnitListItemMap.Values)
        {
            // ここでユニットのアイテムついているヘッダーラベルをソートのタイプによって変える
            unitListItem.SetLabelBySortType(GetSortByLabel());

            bool isDisplay = RefineUnit(unitListItem);
            if (isDisplay)
            {
                list.Add(unitListItem);
            }
            else
            {
                unitListItem.gameObject.SetActive(false);
                unitListItem.transform.localPosition = Vector3.zero;
            }
        }
        // CompareUnit and RefineUnit read CurrentSortSetting and CurrentFilterSetting, so both
        // must be set before this runs.
        list.Sort(CompareUnit);

        // ユニットの一覧を更新
        displayUnitListItemList.Value = list;

        // Updated after the new list is assigned, so CountLabelText reads the new displayed count.
        countTitleLabel.text = CountTitleLabelText;
        countLabel.text = CountLabelText;
    }

    public bool RefineUnit(UnitListItem unitListItem)
    {
        Unit unit = unitListItem.unit;

        // True keeps the item in the displayed list; false hides it.
        return CurrentFilterSetting.IsFilteredUnit(unit);
    }

    public int CompareUnit(UnitListItem a, UnitListItem b)
    {
        Unit a1 = a.unit;
        Unit b1 = b.unit;
        
        // A negative result places a before b in the grid.
        return CurrentSortSetting.Compare(a1, b1);
    }

    /// <summary>
    /// ソートの種類に応じて表示するラベルを取得
    /// </summary>
    protected virtual SortByLabel GetSortByLabel()
    {
        // Default shows no header label on items.
        return SortByLabel.Default;
    }

    public enum SortByLabel
    {
        Default,    // 何も表示しない
        Rarity,     // Rarity
        Realm,      // Realm
        Type,       // Type
        Level,      // Level
        Hp,         // Hp
        Attack,     // Attack
        Speed,      // Speed
        BaseEffect, // BaseEffect
        Name,       // Name
    }

}
