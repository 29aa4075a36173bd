/*
 * Shows a fixed menu of two entries: one opens the sub-story chapter list and the other opens the
 * trial tower chapter list. Prepare queues three banner sprites, caches the scroll view and grid,
 * and adds the entries once the sprites have loaded. A tapped entry pushes this page onto the page
 * stack and tears it down, then builds the target prefab and calls that page's Prepare. Teardown
 * destroys the active list items and disables the page after it slides out.
 */
using System.Linq;
using UnityEngine;

public class TrialQuestSelectPage : Page {
    private UIScrollView uiScrollView = null;
    private UIGrid uiGrid = null;
    private GameObject questListItemPrefab = null;

    public override void Prepare() {
        // Energy taken here is given back once the slide-in animation completes.
        SingletonMonoBehaviour<PerformanceService>.Instance.WasteEnergy(this);
        UseQuestBackground(1);
        UseBGM(PageBgm.MyPage);
        UseQuestSubHeader(ChapterType.Limited);
        // Unlike the chapter pages, this page also hides the sub footer.
        HideSubFooter();
        PrepareAssetBundle().Done(() => {
            PrepareCache();
            PreparePart();
            PrepareList();
            Prepared();
            Enable();

            uiGrid.Reposition();
            uiScrollView.ResetPosition();
                        
            SlideInAll().Done(() => {
                SingletonMonoBehaviour<PerformanceService>.Instance.RestituteEnergy(this);
            });
        });
    }

    public override void Teardown() {
        // Items are found by searching the children, so only active EventListItem components are
        // torn down and destroyed.
        EventListItem[] itemList = transform.GetComponentsInChildren<EventListItem>();
        foreach (EventListItem item in itemList) {
            item.Teardown();
            UnityEngine.Object.Destroy(item.gameObject);
        }

        SlideOutAll().Done(Disable);
    }

    protected override void PrepareAssetBundleCore() {
        // These paths are only queued; PrepareAssetBundle loads them before building the list.
        SingletonMonoBehaviour<ResourceService>.Instance.WillFetch("sprites/quest/banner/substorybanner");
        SingletonMonoBehaviour<ResourceService>.Instance.WillFetch("sprites/quest/banner/trialtowerbanner");
        SingletonMonoBehaviour<ResourceService>.Instance.WillFetch("sprites/quest/banner/keylistbanner");
    }

    protected void PrepareCache() {
        uiScrollView = transform.Find("AreaAnchor/Tween/Scroll View").GetComponent<UIScrollView>();
        uiGrid = uiScrollView.transform.Find("grid").GetComponent<UIGrid>();
        questListItemPrefab = Resources.Load<GameObject>("Quest/Prefabs/EventListItem");
    }

    protected void PreparePart() {
        var tween = transform.Find("AreaAnchor/Tween").gameObject;
        AddPart(tween, transform.TransformPoint(new Vector3(1000, 0, 0)), transform.TransformPoint(new Vector3(0, 0, 0)));
    }

    protected void PrepareList() {
        // The call order sets the list order, because each new item is placed by the current child
        // count: sub-story goes at index 0 and trial tower at index 1.
        AddOpenSubStoryPageItem();
        AddOpenTrialTowerPageItem();
    }

    private void AddOpenSubStoryPageItem() {
        var eventListItem = CreateEventListItem();
        eventListItem.PrepareOpenSubStoryItem();
        eventListItem.SetOnClick(() => {
            // Pushing this page before Teardown lets navigating back return to this menu.
            Page.stack.Push(this);
            Teardown();
            
            var anchor = new Anchor(0, 0, 0, 0);
            var go = PreparePrefab("Quest/Prefabs", "SubStoryChapterSelect", Page.manager.L2Object, anchor);
            var page = go.GetComponent<SubStoryChapterSelectPage>();
            // SubStoryChapterSelectPage takes no id and selects the SubStory chapters itself.
            page.Prepare();
        });
    }

    private void AddOpenTrialTowerPageItem() {
        var eventListItem = CreateEventListItem();
        eventListItem.PrepareOpenTrialTowerItem();
        eventListItem.SetOnClick(() => {
            Page.stack.Push(this);
            Teardown();

            var anchor = new Anchor(0, 0, 0, 0);
            var go = PreparePrefab("Quest/Prefabs", "TrialQuestChapterSelect", Page.manager.L2Object, anchor);
            var page = go.GetComponent<TrialQuestChapterSelectPage>();
            page.Prepare();
        });
    }

    private EventListItem CreateEventListItem() {
        // An item's y is cellHeight times the number of children already in the grid, so the
        // second entry starts one cell below the first.
        var localPosition = new Vector3(0, uiGrid.cellHeight * uiGrid.GetChildList().Count);
        var gameObject = NGUITools.AddChild(uiGrid.gameObject, questListItemPrefab);
        gameObject.transform.localPosition = localPosition;

        return gameObject.GetComponent<EventListItem>();
    }
}
