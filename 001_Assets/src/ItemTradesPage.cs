/*
 * Shows an item exchange screen for one of several medal page kinds, with the trades grouped into
 * tabs. Prepare requests the page info and the trade list, which fill itemTradePage and
 * itemTradeMap, then loads asset bundles; PrepareCore then builds the tabs, item rows and currency
 * counts and slides the page in. PrepareTabs must run before PrepareItems, because tabIndexMap
 * maps each tab key to the toggle and grid slot it uses. After an exchange, ReloadPage replaces
 * the map and Rebuild recreates the rows, with per-tab scroll positions saved and restored through
 * tabScrollPositionMap.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemTradesPage : Page
{
    /// <summary>
    /// These page ids are sent with both requests and switched on for the background, the currency
    /// display and the medal sprite; any other id falls to the default cases.
    /// </summary>
    public const int MEDAL_PAGE_ID = 1;
    public const int MULTI_MEDAL_PAGE_ID = 2;
    public const int GUILD_MEDAL_PAGE_ID = 3;
    public const int BOUTIQUE_PAGE_ID = 4;

    public enum Tab
    {
        Unit,
        Awake,
        Key,
        Dressup,
    }

    private int pageId;
    /// <summary>
    /// Position of the selected tab among the shown tab slots, not a tab key.
    /// </summary>
    private int tabId;
    private UIToggle[] tabToggles;
    private UIGrid[] itemGrids;
    private ItemTradePage itemTradePage;
    /// <summary>
    /// Trades grouped by the server's TabIndex key; PrepareItemTradeResponse replaces the whole map
    /// on each call.
    /// </summary>
    private Dictionary<int, List<ItemTrade>> itemTradeMap;
    /// <summary>
    /// Maps a tab key to its slot; only keys with a tradable item get a slot, so slots run 0, 1, 2
    /// even when keys skip.
    /// </summary>
    private Dictionary<int, int> tabIndexMap;
    /// <summary>
    /// Keyed by tab key; holds scroll bar values saved before teardown or an exchange, and read
    /// back when rows are rebuilt.
    /// </summary>
    private Dictionary<int, float> tabScrollPositionMap;
    private Transform mainTransform;
    private UILabel cautionLabel;

    public Transform MainTransform
    {
        // Looked up once and cached; later calls reuse the stored Transform.
        get { return mainTransform ?? (mainTransform = transform.Find("MedalCategory/Tween")); }
    }

    public UILabel CautionLabel
    {
        get { return cautionLabel ?? (cautionLabel = transform.Find("MedalCategory/Caution").GetComponent<UILabel>()); }
    }

    private string BackgroundPath
    {
        get
        {
            // The medal and boutique pages both use the default background.
            switch (pageId)
            {
            case GUILD_MEDAL_PAGE_ID:
                return "MyPage/GuildCategoryBG_1";
            case MULTI_MEDAL_PAGE_ID:
                return "Quest/MultiBG";
            default:
                return "MyPage/ScoutPageBG";
            }
        }
    }

    /// <summary>
    /// The ids are set on the new component before Prepare, since Prepare reads them for the
    /// requests and the background.
    /// </summary>
    public static ItemTradesPage Show(int pageId = MEDAL_PAGE_ID, int tabId = (int)Tab.Unit)
    {
        var obj = PreparePrefab("Scout/Prefabs", "NewMedalPanel", manager.L2Object, new Anchor(0, 0, 0, 0));
        var page = obj.GetComponent<ItemTradesPage>();
        page.pageId = pageId;
        page.tabId = tabId;
        page.Prepare();
        return page;
    }

    /// <summary>
    /// Re-prepares an existing instance with new ids.
    /// </summary>
    public void Prepare(int pageId, int tabId = (int)Tab.Unit)
    {
        this.pageId = pageId;
        this.tabId = tabId;

        Prepare();
    }

    public override void Prepare()
    {
        UseBackground(BackgroundPath);
        // Paired with RestituteEnergy, which runs once the slide-in in PrepareCore finishes.
        PerformanceService.Instance.WasteEnergy(this);

        // Both requests go into one requester; their callbacks set itemTradePage and itemTradeMap,
        // which the asset bundle step and PrepareCore read.
        var requester = new API.Requester();
        requester.Add(new API.ItemTradePageInfoRequest { PageId = pageId }).Done(res =>
        {
            itemTradePage = new ItemTradePage((res as API.ItemTradePageInfoResponse).ItemTradePage);
        });
        requester.Add(new API.ItemTradeListRequest { PageId = pageId }).Done(res =>
        {
            PrepareItemTradeResponse((res as API.ItemTradeListResponse).ItemTrades);
        });
        requester.Start().Done(() =>
        {
            PrepareAssetBundle().Done(() =>
            {
                PrepareCore();
            });
        });
    }

    /// <summary>
    /// Groups trades by TabIndex and keeps server order within each tab; e.g. trades with tab
    /// indexes 2, 1, 2 give {2: [first, third], 1: [second]}. An empty list gives an empty map.
    /// </summary>
    private void PrepareItemTradeResponse(List<API.ItemTradeResponse> itemTradeResponses)
    {
        itemTradeMap = new Dictionary<int, List<ItemTrade>>();
        foreach (var itemTradeResponse in itemTradeResponses)
        {
            List<ItemTrade> tradeList = null;
            if (!itemTradeMap.TryGetValue(itemTradeResponse.TabIndex, out tradeList))
            {
                tradeList = new List<ItemTrade>();
                itemTradeMap.Add(itemTradeResponse.TabIndex, tradeList);
            }
            var itemTrade = new ItemTrade(itemTradeResponse);
            tradeList.Add(itemTrade);
        }
    }

    private void PrepareCore()
    {
        // Order matters: PrepareTabs fills tabIndexMap, which PrepareItems needs to place rows,
        // and PreparePart registers the sliding part before SlideInAll.
        UseSubHeader(itemTradePage.Name);
        PrepareTabs();
        PreparePart();
        PrepareItems();
        Prepared();
        Enable();
        PreparePossession();
        SlideInAll().Done(() =>
        {
            manager.EnableAllButtons();
            PerformanceService.Instance.RestituteEnergy(this);
            PrepareButtonOffset();
            // The caution label shows when the first grid holds no rows.
            CautionLabel.gameObject.SetActive(itemGrids[0].transform.childCount == 0);
        });
    }

    private void PrepareTabs()
    {
        // Toggles and their OnTabChanged handlers are wired only once, one per page-info tab,
        // taking the MedalTab children in order.
        if (tabToggles == null)
        {
            var tabBase = MainTransform.Find("MedalTab");
            tabToggles = new UIToggle[itemTradePage.Tabs.Count];
            for (int i = 0; i < itemTradePage.Tabs.Count; i++)
            {
                var tab = tabBase.GetChild(i);
                tabToggles[i] = tab.GetComponent<UIToggle>();
                var eventDelegate = new EventDelegate(this, "OnTabChanged");
                eventDelegate.parameters[0].obj = tabToggles[i];
                tabToggles[i].onChange.Add(eventDelegate);
            }
        }

        if (tabIndexMap == null)
        {
            tabIndexMap = new Dictionary<int, int>();
        }
        tabIndexMap.Clear();

        int tabIndex = 0;
        // Keys are sorted ascending so slot order follows key order, not dictionary order.
        var sortedKeys = new List<int>(itemTradeMap.Keys);
        sortedKeys.Sort();

        // Scroll positions start at zero only on the first call; later calls keep the saved
        // values.
        if (tabScrollPositionMap == null)
        {
            tabScrollPositionMap = new Dictionary<int, float>();
            foreach (int key in sortedKeys)
            {
                tabScrollPositionMap[key] = 0;
            }
        }

        foreach (int key in sortedKeys)
        {
            var items = itemTradeMap[key];
            // A tab whose trades all fail CanTrade gets no toggle and no slot; e.g. keys 1, 2, 3
            // with key 2 untradable map keys 1 and 3 to slots 0 and 1.
            if (items.FindAll((ItemTrade item) => item.CanTrade).Count <= 0)
            {
                continue;
            }

            var toggle = tabToggles[tabIndex];
            var label = toggle.transform.Find("Label").GetComponent<UILabel>();
            // The label text comes from the page-info tab whose Id equals the key.
            label.text = itemTradePage.Tabs.Find((ItemTradePage.Tab t) => t.Id == key).Name;

            toggle.gameObject.SetActive(true);
            toggle.Set(tabIndex == tabId, false);

            tabIndexMap[key] = tabIndex;
            tabIndex++;
        }
    }

    public override void Teardown()
    {
        // Scroll positions are saved first, while the grids still exist, so a later PrepareItems
        // can restore them.
        SaveScrollViewPosition();
        CautionLabel.gameObject.SetActive(false);
        // When the page is torn down before its bundles finish loading, it is disabled at once,
        // with no row cleanup or slide-out.
        if (!IsAssetBundleLoaded)
        {
            ForceTeardownAssetBundle();
            Disable();
        }
        else
        {
            DestroyItems();
            SlideOutAll().Done(() =>
            {
                Disable();
            });
        }
    }

    private void DestroyItems()
    {
        // Clears the rows in every grid, then nulls itemGrids so the next PrepareItems looks the
        // grids up again and recreates the rows.
        foreach (var grid in itemGrids)
        {
            grid.transform.DestroyChildren();
        }
        itemGrids = null;
    }

    /// <summary>
    /// Queues each trade item's asset bundle, plus the medal picture for unit items, so that
    /// PrepareAssetBundle can fetch them.
    /// </summary>
    protected override void PrepareAssetBundleCore()
    {
        foreach (var pair in itemTradeMap)
        {
            foreach (var itemTrade in pair.Value)
            {
                Item.WillFetchAssetBundle((ItemType)itemTrade.Item.TypeId, itemTrade.Item.ChildMasterId, (Dictionary<string, object>)itemTrade.Item.Params);
                if (itemTrade.Item.TypeId == (int)ItemType.Unit)
                {
                    var unitMaster = itemTrade.UnitMaster;
                    ResourceService.Instance.WillFetch(Unit.GetMedalPath(unitMaster.Id), (int)ResourceType.Picture);
                }
            }
        }
    }

    private void PreparePart()
    {
        var obj = transform.Find("MedalCategory");
        var gameObject = obj.Find("Tween").gameObject;
        // The Tween object is registered to move between a point 1150 units below MedalCategory
        // and MedalCategory's origin.
        AddPart(gameObject, obj.TransformPoint(new Vector3(0, -1150)), obj.TransformPoint(new Vector3(0, 0)));
    }

    private void PrepareButtonOffset()
    {
        foreach (var item in tabToggles)
        {
            // Enabled only after the slide-in completes.
            item.GetComponent<UIButtonOffset>().enabled = true;
        }
    }

    private void PrepareItems()
    {
        // Does nothing while itemGrids is set, so DestroyItems must run first for a rebuild.
        if (itemGrids == null)
        {
            itemGrids = new UIGrid[itemTradePage.Tabs.Count];
            for (int i = 0; i < itemGrids.Length; i++)
            {
                // Grid folders are named from 1, so slot 0 uses Category/1 and slot 1 uses
                // Category/2.
                itemGrids[i] = MainTransform.Find(string.Format("Category/{0}/Scroll View/Grid", i + 1)).GetComponent<UIGrid>();
            }
            foreach (var pair in itemTradeMap)
            {
                // Keys without a slot, such as untradable tabs or keys added after PrepareTabs
                // last ran, get no rows.
                if (!tabIndexMap.ContainsKey(pair.Key))
                {
                    continue;
                }

                int tabInd = tabIndexMap[pair.Key];
                bool heightSetflag = true;
                foreach (var tradeItem in pair.Value)
                {
                    // Only trades with a limit count of -1 or above zero get a row; a count of 0
                    // is hidden.
                    if (tradeItem.TradeLimitCount == -1 || tradeItem.TradeLimitCount > 0)
                    {
                        ItemTradeItem.Create(this, itemGrids[tabInd].transform, tradeItem);
                    }

                    // The cell height comes from the tab's first trade, even when that trade got
                    // no row.
                    if (heightSetflag)
                    {
                        itemGrids[tabInd].cellHeight = ItemTradeItem.GetCellHeight(tradeItem);
                        heightSetflag = false;
                    }
                }

                itemGrids[tabInd].Reposition();
                var scrollView = itemGrids[tabInd].transform.parent.GetComponent<UIScrollView>();
                // The position is reset after Reposition, and the saved value is restored only
                // when the view can scroll vertically.
                scrollView.ResetPosition();
                if (scrollView.shouldMoveVertically)
                {
                    scrollView.MovePositionY(tabScrollPositionMap[pair.Key]);
                }
            }

        }
    }

    private void OnTabChanged(UIToggle toggle)
    {
        if (itemGrids == null)
        {
            return;
        }

        // The toggle's object name is its slot number counted from 1, so "1" selects grid 0.
        int tagNum = int.Parse(toggle.name) - 1; 
        itemGrids[tagNum].Reposition();
        itemGrids[tagNum].transform.parent.GetComponent<UIScrollView>().ResetPosition();

        // The grid is repositioned for toggles turning both off and on, but only the one turning
        // on updates tabId.
        if (toggle.value)
        {
            tabId = tagNum;
        }

        CautionLabel.gameObject.SetActive(itemGrids[tagNum].transform.childCount == 0);
    }

    public void PreparePossession()
    {
        var medal1 = MainTransform.Find("Medal1");
        var medal2 = MainTransform.Find("Medal2");

        // Two currency slots: the medal page shows medal and dress medal counts, the multi page
        // hides the first slot, the guild page shows guild medals and medals, and any other page
        // hides both.
        switch (pageId)
        {
        case MEDAL_PAGE_ID:
            medal1.gameObject.SetActive(true);
            medal2.gameObject.SetActive(true);

            medal1.Find("Number").GetComponent<UILabel>().text = UserService.Instance.Player.MedalCount.ToString();
            medal2.Find("Number").GetComponent<UILabel>().text = UserService.Instance.Player.DressMedalCount.ToString();

            medal1.Find("Icon").GetComponent<UISprite>().spriteName = "MedalIcon";
            medal2.Find("Icon").GetComponent<UISprite>().spriteName = "DressMedalIcon";
            break;
        case MULTI_MEDAL_PAGE_ID:
            medal1.gameObject.SetActive(false);
            medal2.gameObject.SetActive(true);
            medal2.Find("Number").GetComponent<UILabel>().text = UserService.Instance.Player.MultiMedalCount.ToString();
            medal2.Find("Icon").GetComponent<UISprite>().spriteName = "MultiMedalIcon";
            break;
        case GUILD_MEDAL_PAGE_ID:
            medal1.gameObject.SetActive(true);
            medal2.gameObject.SetActive(true);
            medal1.Find("Number").GetComponent<UILabel>().text = UserService.Instance.Player.GuildMedalCount.ToString();
            medal2.Find("Number").GetComponent<UILabel>().text = UserService.Instance.Player.MedalCount.ToString();
            medal1.Find("Icon").GetComponent<UISprite>().spriteName = "GuildMedal";
            medal2.Find("Icon").GetComponent<UISprite>().spriteName = "MedalIcon";
            break;
        default:
            medal1.gameObject.SetActive(false);
            medal2.gameObject.SetActive(false);
            break;
        }
    }

    /// <summary>
    /// Recreates the rows from the current itemTradeMap and tabIndexMap; the tab toggles stay as
    /// they are.
    /// </summary>
    public void Rebuild()
    {
        DestroyItems();
        PrepareItems();
        CautionLabel.gameObject.SetActive(itemGrids[tabId].transform.childCount == 0);
    }

    public void OnExchangeClick(ItemTradeItem item)
    {
        // NOTE: ボタンオブジェクトの取得.
        var obj = UIButton.current;
        // Saved here so that a Rebuild later in this flow restores the current scroll position.
        SaveScrollViewPosition();

        // An expired trade shows a message and rebuilds the rows, without opening the trade popup.
        if (!item.ItemTrade.CanTrade)
        {
            string dateMessage = "商品の交換期限が過ぎているため交換できません";
            Popup.Instance.Open(dateMessage).Done(() =>
                {
                    Rebuild();
                });
            return;
        }

        API.ItemMasterResponse fromItem;
        int fromItemCount;
        bool isPrimary;
        // A button named "Primary" selects the primary cost; any other name, "Secondary" included,
        // selects the secondary cost.
        switch (obj.name)
        {
        case "Primary":
            fromItem = item.ItemTrade.PrimaryTradeItem;
            fromItemCount = item.ItemTrade.PrimaryTradeItemCount;
            isPrimary = true;
            break;
        case "Secondary":
        default:
            fromItem = item.ItemTrade.SecondaryTradeItem;
            fromItemCount = item.ItemTrade.SecondaryTradeItemCount;
            isPrimary = false;
            break;
        }
        var popup = PopupComponent.PreparePopupPrefab<ItemTradePopup>("MyPage/Prefabs", "ItemTradePopup");
        popup.Prepare(item.ItemTrade, fromItem, MedalSpriteName(obj.name), fromItemCount, this, pageId, isPrimary);
    }

    /// <summary>
    /// Order: refresh the user's items, replace itemTradeMap with the new trades, update the
    /// currency counts, then rebuild the rows from the new map.
    /// </summary>
    public void ReloadPage(API.ExecuteItemTradeResponse response)
    {
        UserService.Instance.PrepareItemList(response.Items);
        PrepareItemTradeResponse(response.ItemTrades);
        PreparePossession();
        Rebuild();
    }

    public string GetMessage(API.ExecuteItemTradeResponse response)
    {
        var stringBuilder = new System.Text.StringBuilder();
        foreach (var obj in response.Messages)
        {
            // Messages are joined with no separator.
            stringBuilder.Append(obj);
        }
        return stringBuilder.ToString();
    }

    /// <summary>
    /// Picks the cost sprite for the popup: e.g. the guild page with "Secondary" gives
    /// "Realmmedal", the multi page ignores the button, and other page ids give an empty string.
    /// </summary>
    private string MedalSpriteName(string buttonName)
    {
        string pictureName = string.Empty;
        switch (pageId)
        {
        case MEDAL_PAGE_ID:
            if (buttonName == "Primary")
            {
                pictureName = "Realmmedal";
            }
            else
            {
                pictureName = "DressMedal";
            }
            break;
        case MULTI_MEDAL_PAGE_ID:
            pictureName = "MultiMedal";
            break;
        case GUILD_MEDAL_PAGE_ID:
            if (buttonName == "Primary")
            {
                pictureName = "GuildMedal";
            }
            else
            {
                pictureName = "Realmmedal";
            }
            break;
        default:
            break;
        }
        return pictureName;
    }

    private void SaveScrollViewPosition()
    {
        // Reads the scroll bar of each shown slot at Category/{slot+1}/Scroll Bar and stores its
        // value under that tab key.
        foreach (var pair in itemTradeMap)
        {
            if (!tabIndexMap.ContainsKey(pair.Key))
            {
                continue;
            }

            int tabInd = tabIndexMap[pair.Key];
            var scrollBar = MainTransform.Find(string.Format("Category/{0}/Scroll Bar", tabInd + 1)).GetComponent<UIScrollBar>();
            tabScrollPositionMap[pair.Key] = scrollBar.value;
        }
    }
}
