/*
 * Builds a scrolling list of week quest areas and keeps its scroll position across visits. Prepare
 * preloads banners through PrepareAssetBundleCore, then caches UI references, registers the
 * sliding part and fills the grid, in that order, because the list builders read the cached grid,
 * prefab and unlock information. The list holds an optional unlocked-area item first, then one
 * item per active week area, then a button for the unlock quest area page. Clicking an item pushes
 * this page on the stack, tears it down and prepares the next page prefab. Teardown stores the
 * scroll value that the next Prepare restores.
 */
using System.Linq;
using UnityEngine;

public class WeekQuestAreaSelectPage : Page
{
    private UIScrollView uiScrollView;
    private UIScrollBar uiScrollBar;
    private UIGrid uiGrid;
    private GameObject questListItemPrefab;
    private UnlockQuestInformation unlockQuestInformation; // 開放したクエストの情報
    private float scrollPosition = 0;


    // ##########################################
    // Override Method
    // ##########################################

    public override void Prepare()
    {
        // Energy taken here is given back only when the slide-in finishes, in the callback on the
        // last step below.
        SingletonMonoBehaviour<PerformanceService>.Instance.WasteEnergy(this);

        UseQuestBackground(1, true);
        UseBGM(PageBgm.MyPage);
        UseQuestSubHeader(ChapterType.WeekQuest);
        HideSubFooter();

        // Building the list waits for the asset bundle so the banners requested in
        // PrepareAssetBundleCore can be loaded first.
        PrepareAssetBundle().Done(() =>
        {
            PrepareCache();
            PreparePart();
            PrepareList();
            Prepared();

            Enable();

            // スクロールビューの位置リセット修正: #134
            uiGrid.Reposition();
            // The grid is repositioned first so the view measures the laid-out items before
            // resetting to the top.
            uiScrollView.ResetPosition();
            
            // Zero means nothing was saved or the list did not scroll; the saved value is applied
            // only when the content is taller than the view.
            if (scrollPosition != 0 && uiScrollView.shouldMoveVertically)
            {
                uiScrollView.MovePositionY(scrollPosition);
            }

            SlideInAll().Done(() => SingletonMonoBehaviour<PerformanceService>.Instance.RestituteEnergy(this));
        });
    }

    public override void Teardown()
    {
        // Read back by the next Prepare.
        scrollPosition = uiScrollView.shouldMoveVertically ? uiScrollBar.value : 0;

        // Items are destroyed so a later Prepare rebuilds the list without duplicates.
        EventListItem[] eventListItems = transform.GetComponentsInChildren<EventListItem>();
        foreach (EventListItem eventListItem in eventListItems)
        {
            eventListItem.Teardown();
            Destroy(eventListItem.gameObject);
        }

        SlideOutAll().Done(() => Disable());
    }

    protected override void PrepareAssetBundleCore()
    {
        InputManager.Instance.AlphaInput("WeekQuestAreaSelectPageNavi", mockAction =>
        {
            GameObject questButton = GameObject.FindGameObjectWithTag("Navi").transform.Find("Navi_Event").gameObject;
            questButton.PlayMockAction(mockAction);
        });
        
        // 開催中の期間限定イベントを取得
        var weekAreas = SingletonMonoBehaviour<UserService>.Instance.FindWeekAreas(TimeTools.NowServerTime);

        // イベントボタンを事前ロード
        foreach (var weekArea in weekAreas)
            resource.WillFetch(weekArea.BannerPath);

        // 開放オープンの情報を取得し、事前ロード
        int lastUnlockAreaId = SingletonMonoBehaviour<UserService>.Instance.Player.UnlockQuestInformation.LastUnlockAreaId;
        // Zero means no area has been unlocked. Otherwise the first stage in that area names the
        // banner, for example stage Id 7 gives "sprites/quest/banner/7". First throws if no stage
        // matches the area.
        if (lastUnlockAreaId != 0)
        {
            var unlockedArea = SingletonMonoBehaviour<UserService>.Instance.AreaMap[lastUnlockAreaId];
            var stage = SingletonMonoBehaviour<UserService>.Instance.StageMap.Values.First(_stage => _stage.Master.AreaId == unlockedArea.Id);
            string fileName = "sprites/quest/banner/" + stage.Id;
            resource.WillFetch(fileName);
        }

        // 「周回クエスト選択」ボタンを事前ロード
        resource.WillFetch("sprites/quest/banner/keylistbanner");
    }

    protected void PrepareCache()
    {
        uiScrollView = transform.Find("AreaAnchor/Tween/Scroll View").GetComponent<UIScrollView>();
        uiScrollBar = transform.Find("AreaAnchor/Tween/Scroll Bar").GetComponent<UIScrollBar>();
        uiGrid = uiScrollView.transform.Find("grid").GetComponent<UIGrid>();
        questListItemPrefab = Resources.Load<GameObject>("Quest/Prefabs/EventListItem");
        unlockQuestInformation = SingletonMonoBehaviour<UserService>.Instance.Player.UnlockQuestInformation; // 開放したクエストの情報
    }

    protected void PreparePart()
    {
        var main = transform.Find("AreaAnchor/Tween").gameObject;
        // The part slides between a point 1000 units to the right and the page origin.
        AddPart(main, transform.TransformPoint(new Vector3(1000, 0, 0)), transform.TransformPoint(new Vector3(0, 0, 0)));
    }

    protected void PrepareList()
    {
        // Added before the week items so it sits at the top of the grid.
        if (unlockQuestInformation.IsUnlockEnabled)
        {
            Area area = SingletonMonoBehaviour<UserService>.Instance.AreaMap[unlockQuestInformation.LastUnlockAreaId];
            AddUnlockedQuestItem(area);
        }
        
        AddWeekQuestItems();
        AddOpenUnlockQuestPageItem();
    }

    /// <summary>
    /// 開催中の周回クエストを追加する
    /// </summary>
    private void AddWeekQuestItems()
    {
        var weekAreas = SingletonMonoBehaviour<UserService>.Instance.FindWeekAreas(TimeTools.NowServerTime);
        weekAreas.ForEach(weekArea =>
        {
            EventListItem item = CreateEventListItem();
            item.PrepareWeekListItem(weekArea, false);
            item.SetOnClick(() => OpenQuestPage(weekArea));
        });
    }

    /// <summary>
    /// 開放オープンボタンを追加する
    /// </summary>
    private void AddOpenUnlockQuestPageItem()
    {
        EventListItem item = CreateEventListItem();
        item.PrepareOpenUnlockListItem();
        item.SetOnClick(() =>
        {
            // Pushed before Teardown so going back returns here, and Teardown saves the scroll
            // value.
            stack.Push(this);
            Teardown();
            Anchor anchor = new Anchor(0, 0, 0, 0);
            Transform unlockQuestAreaSelect = PreparePrefab("Quest/Prefabs", "UnlockQuestAreaSelect", manager.L2Object, anchor, false);
            var page = unlockQuestAreaSelect.GetComponent<UnlockQuestAreaSelectPage>();
            page.Prepare();
        });
    }

    /// <summary>
    /// 開放したクエストを追加する
    /// </summary>
    private void AddUnlockedQuestItem(Area area)
    {
        Stage unlockedStage = SingletonMonoBehaviour<UserService>.Instance.StageMap.Values.First(_stage => _stage.Master.AreaId == area.Id);

        EventListItem item = CreateEventListItem();
        item.PrepareOpenUnlockDifficultyItem(unlockedStage);
        item.SetUnlockTime();
        item.SetOnClick(() => OpenQuestPage(area));
    }

    /// <summary>
    /// エリアを押した時に次の画面に遷移する処理を記載
    /// </summary>
    private void OpenQuestPage(Area area)
    {
        stack.Push(this);
        Teardown();
        // Unlike the unlock page, this page is inset by 193 at top and bottom.
        Anchor anchor = new Anchor(0, 193, 0, -193);
        Transform stageSelect = PreparePrefab("Quest/Prefabs", "StageSelect", manager.L2Object, anchor, false);

        // The area opens at the first stage whose master matches it; First throws if there is
        // none.
        Stage stage = SingletonMonoBehaviour<UserService>.Instance.StageMap.Values.First(_stage => _stage.Master.AreaId == area.Id);
        var page = stageSelect.GetComponent<QuestSelectPage>();
        page.Prepare(Battle.GameType.Solo, stage.Id, area.Id);
    }

    private EventListItem CreateEventListItem()
    {
        // Each new item goes one cell below the last: with cellHeight 150 and two existing
        // children, y is 300.
        Vector3 position = new Vector3(0, uiGrid.cellHeight * uiGrid.GetChildList().Count); // 子要素がいくつあるか数えて、配置位置の演算に利用するそうです
        GameObject questListItem = NGUITools.AddChild(uiGrid.gameObject, questListItemPrefab);
        questListItem.transform.localPosition = position;

        return questListItem.GetComponent<EventListItem>();
    }
}
