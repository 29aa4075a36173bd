/*
 * Builds a tabbed list of enabled dressup items grouped by position type, filling the current tab
 * when the page loads and other tabs the first time they are clicked. Page lifecycle events drive
 * it in order: prepare builds the category-to-items map, fetch-resource queues asset bundles for
 * the current category, asset-bundle preparation wires the tab buttons and fills the current list,
 * and teardown saves each tab's scroll bar value and destroys the created entries. scrollPositions
 * is not cleared by teardown, so the next fill of a tab can move back to its saved position once.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UniLinq;


public class DressupItemListPage : ObservablePage
{
    /// <summary>
    /// Keyed by the integer value of each DressupPositionType and rebuilt on every prepare; every
    /// enum value gets an entry, even if its list is empty.
    /// </summary>
    private Dictionary<int, List<Item>> itemMap;
    private IEnumerable<DressupItem> dressupItems;
    /// <summary>
    /// Starts at 1 only once; OnTabClick overwrites it, so the next prepare fetches and opens the
    /// last clicked tab.
    /// </summary>
    private int defaultCategory;
    /// <summary>
    /// Zero means there is nothing to restore for that tab.
    /// </summary>
    private Dictionary<int, float> scrollPositions;


    public DressupItemListPage()
    {
    }


    protected override void PrepareOnce()
    {
        UseSubHeader("アイテム一覧");
        PreparePart();


        defaultCategory = 1;

        // スクロール位置を保存する領域の確保
        scrollPositions = new Dictionary<int, float>();
        // Seeding every enum value up front means lookups by tab number never miss for any
        // category that exists in the enum.
        foreach (DressupPositionType itemCategory in Enum.GetValues(typeof(DressupPositionType)))
        {
            scrollPositions.Add((int) itemCategory, 0.0f);
        }

        OnPrepareAsObservable().Subscribe(observer =>
        {
            UseBGM(PageBgm.MyPage);
            UseBackground("MyPage/Common");

            dressupItems = DressupItem.Enables;
            itemMap = new Dictionary<int, List<Item>>();

            // Mapへの登録
            foreach (DressupPositionType itemCategory in Enum.GetValues(typeof(DressupPositionType)))
            {
                var type = itemCategory;
                // ToList runs the filter at once, so each list is a snapshot of the enabled items
                // at prepare time.
                var items = dressupItems.Where(item => item.PositionType == type).Select(item => (Item)item).ToList();
                itemMap.Add((int)type, items);
            }
        });

        OnWillFetchResourceAsObservable()
            .Subscribe(_ =>
            {
            // Only the current category's bundles are requested here; other tabs fetch theirs in
            // OnTabClick.
            List<Item> items = itemMap[defaultCategory];
                 
                  foreach (Item item in items)
                  {
                     Item.WillFetchAssetBundle(item.ItemType, item.Id, item.Params);
                  }
            });

        // 取得したリソースから必要な部品を作りページに設置しているオブジェクトを取得
        OnPrepareAssetBundleAsObservable()
            .Subscribe(_ =>
            {   
                // Tabの準備を行う
                PrepareTab(itemMap);
                     
                // Itemの準備を行う
                List<Item> items = itemMap[defaultCategory];
                PrepareItemList(defaultCategory, items);
                   
            });
        
        OnTeardownAsObservable()
            .Subscribe(_ =>
            {
                TeardownItemList(itemMap);
            });

    }

    void PreparePart()
    {
        GameObject prefab = transform.Find("ChangeOfClothesItemList").gameObject;
        // Both points are converted from page-local to world space, so the slide distance follows
        // the page's transform.
        AddPart(
            prefab,
            transform.TransformPoint(new Vector3(1000, 0, 0)), // 開始左座標
            transform.TransformPoint(new Vector3(0, 0, 0))     // 終了左座標
        );
    }

    private void PrepareTab(Dictionary<int, List<Item>> itemCategoryMap)
    {
        // Each map key must match the name of a child under Tab, because OnTabClick reads the
        // number back from that name.
        itemCategoryMap.ForEachWithIndex((itemCategory, index) =>
        {
            var tabNo = itemCategory.Key;
            List<Item> items = itemCategory.Value;
            var targetTabButton = transform.Find(string.Format("ChangeOfClothesItemList/Tab/{0}", tabNo)).GetComponent<UIButton>();
            targetTabButton.SetOnClick(() => OnTabClick(targetTabButton.gameObject));
        });
    }

    /// <summary>
    /// Creates one ItemListItem per item under the tab's grid, shows the Empty object only for zero
    /// items, selects the tab if it is the current category, then lays out and restores the scroll
    /// position.
    /// </summary>
    private void PrepareItemList(int tabNo, List<Item> items)
    {
        var targetListTransform = transform.Find(string.Format("ChangeOfClothesItemList/List/{0}", tabNo));
        var scrollView = targetListTransform.Find("Scroll View").GetComponent<UIScrollView>();
        var grid = targetListTransform.Find("Scroll View/grid").GetComponent<UIGrid>();
        var empty = targetListTransform.Find("Empty").gameObject;

        foreach (Item item in items){
            var itemListItem = PrepareItemListItem(item, grid);
            itemListItem.Prepare(item);
        }

        // 空かどうかのUI制御
        empty.SetActive(items.Count == 0);

        // 始めに描画する部分はここで全部有効化しておいたほうがバグ[クソスクロールバーバグ]発生率が低い
        var tabButton = transform.Find(string.Format("ChangeOfClothesItemList/Tab/{0}", tabNo)).GetComponent<UIButton>();
        // Lists of other tabs stay as they are here; OnTabClick activates them when chosen.
        if (tabNo == defaultCategory)
        {
            targetListTransform.gameObject.SetActive(true);
            tabButton.GetComponent<UIToggle>().value = true;
            tabButton.transform.Find("Overlay").gameObject.SetActive(false);
        }
        
        // Grid layout runs first so the scroll view reset sees the children in their final places.
        grid.Reposition();
        scrollView.ResetPosition();

        // スクロール位置を復元する
        if (scrollPositions[tabNo] != 0.0f && scrollView.shouldMoveVertically)
        {
            // The value is applied once and then zeroed; for example, 0.4 saved for tab 2 moves
            // tab 2 to 0.4 on its next fill, and later fills start from the reset position unless
            // teardown saves again.
            scrollView.MovePositionY(scrollPositions[tabNo]);
            scrollPositions[tabNo] = 0.0f;
        }
    }

    public void OnTabClick(GameObject go)
    {
        // Tab object names must be plain integers; any other name makes int.Parse throw
        // FormatException.
        var tabNo = int.Parse(go.name);
        defaultCategory = tabNo;
        var targetListTransform = transform.Find(string.Format("ChangeOfClothesItemList/List/{0}", tabNo));
        var scrollView = targetListTransform.Find("Scroll View").GetComponent<UIScrollView>();
        var grid = targetListTransform.Find("Scroll View/grid").GetComponent<UIGrid>();

        // すでに描画されているかを判定するのは子オブジェクトが存在するかを見ればいい
        // ダウンロードが必要中の場合は子オブジェクトは生成中なだけで存在しないので判定はこれでいい
        if (grid.transform.childCount <= 0 && itemMap[tabNo].Count > 0)
        {
            var empty = targetListTransform.Find("Empty").gameObject;
            empty.SetActive(false);
            
            // 取得するItem一覧を作る
            List<Item> items = itemMap[tabNo];
            foreach (Item item in items)
            {                
                // Each item's asset path is queued; FetchAsObservable below downloads the queued
                // set before the list is built.
                ResourceService.Instance.WillFetch(AssetPath.GetItem(item.ItemType, item.Id, item.Params));
            }
            
            // 取得した上で、Itemを作る
            ResourceService.Instance.FetchAsObservable().Subscribe(
                observer =>
                {
                    // This lays out the grid while the list may still be inactive, so layout and
                    // reset are run again after activation.
                    PrepareItemList(tabNo, items);
                    targetListTransform.gameObject.SetActive(true);

                    // Gridの再配置, ScrollViewの調整
                    grid.Reposition();
                    scrollView.ResetPosition();
                }
            );
        }
        else
        {
            targetListTransform.gameObject.SetActive(true);
            
            // Gridの再配置, ScrollViewの調整
            grid.Reposition();
            scrollView.ResetPosition();
        }
    }

    /// <summary>
    /// Loads the entry prefab from Resources on each call and adds a new instance as a child of the
    /// grid.
    /// </summary>
    private ItemListItem PrepareItemListItem(Item item, UIGrid grid)
    {
        var source = Resources.Load<GameObject>("OtherMenu/Prefabs/Item/ItemListItem");
        GameObject createdGameObject = grid.gameObject.AddChild(source);
        return createdGameObject.GetComponent<ItemListItem>();
    }

    private void TeardownItemList(Dictionary<int, List<Item>> itemCategoryMap)
    {
        itemCategoryMap.ForEachWithIndex((itemCategory, index) =>
        {
            var tabNo = itemCategory.Key;
            var targetListTransform = transform.Find(string.Format("ChangeOfClothesItemList/List/{0}", tabNo));
            var scrollView = targetListTransform.Find("Scroll View").GetComponent<UIScrollView>();
            var scrollBar = targetListTransform.Find("Scroll Bar").GetComponent<UIScrollBar>();
            var grid = targetListTransform.Find("Scroll View/grid").GetComponent<UIGrid>();

            // スクロール位置を記録する
            if (scrollBar.value > 0.0f && scrollView.shouldMoveVertically)
            {
                scrollPositions[tabNo] = scrollBar.value;
            }
            
             // Passing true also finds entries in hidden tabs; each entry is found by its
             // UIDragScrollView and its whole GameObject destroyed, so the grids are emptied
             // before the next prepare fills them again.
             UIDragScrollView[] components = grid.transform.GetComponentsInChildren<UIDragScrollView>(true);
             foreach (var component in components)
             {
                 Destroy(component.gameObject);
             }
        });
    }
}
