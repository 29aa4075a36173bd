/*
 * Lists every chapter of type SubStory as a banner, and a tapped banner opens the area select page
 * for that chapter. PrepareOnce fills chapterList before PrepareAssetBundle runs, because
 * PrepareAssetBundleCore queues one banner per chapter from that list. Teardown saves the scroll
 * bar value, and the next Prepare scrolls back to it once the grid has been laid out. A click
 * pushes this page onto the page stack and tears it down, then it builds the StageSelect prefab
 * and prepares its SubStoryAreaSelectPage.
 */
using System.Collections.Generic;
using System.Linq;

public class SubStoryChapterSelectPage : Page {
    private UIScrollView uiScrollView = null;
    private UIScrollBar uiScrollBar = null;
    private UIGrid uiGrid = null;
    private UnityEngine.GameObject listItemPrefab = null;

    private List<EventListItem> itemList;
    private List<Chapter> chapterList;

    /// <summary>
    /// Holds the scroll bar value between Teardown and the next Prepare; 0 means no position is
    /// restored.
    /// </summary>
    private float scrollPosition;

    public override void Prepare() {
        UseQuestBackground(1);
        UseBGM(PageBgm.MyPage);
        UseQuestSubHeader(ChapterType.SubStory);
        PrepareOnce(ChapterType.SubStory);
        PrepareAssetBundle().Done(() => {
            PrepareCache();
            PreparePart();
            PrepareList();
            Prepared();
            Enable();

            uiGrid.Reposition();
            uiScrollView.ResetPosition();

            // Restores the position only when one was saved and the content is tall enough to
            // scroll vertically.
            if (scrollPosition != 0 && uiScrollView.shouldMoveVertically) {
                uiScrollView.MovePositionY(scrollPosition);
            }

            SlideInAll().Done(() => {
                Page.manager.EnableAllButtons();
                SingletonMonoBehaviour<PerformanceService>.Instance.RestituteEnergy(this);
            });
        });
    }

    public override void Teardown() {
        // Reads the scroll bar before the items are destroyed, and stores 0 when the list fits
        // without scrolling.
        scrollPosition = uiScrollView.shouldMoveVertically ?
            uiScrollBar.value : 
            0f;

        foreach (var item in itemList) {
            item.Teardown();
            UnityEngine.Object.Destroy(item.gameObject);
        }

        itemList.Clear();
        itemList = null;

        // Disable runs only after the slide-out animation has finished.
        SlideOutAll().Done(Disable);
    }

    protected void PrepareOnce(ChapterType chapterType) {
        // The order of the list is the enumeration order of ChapterMap.Values, and it sets the
        // order of the banners.
        chapterList =
            SingletonMonoBehaviour<UserService>.Instance.ChapterMap.Values
                .Where(chapter => chapter.Type == chapterType)
                .ToList();
    }

    protected override void PrepareAssetBundleCore() {
        foreach (var chapter in chapterList) {
            // Queues one banner per chapter; for example, chapter id 12 gives
            // "sprites/quest/banner/chapter12".
            SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(string.Format("sprites/quest/banner/chapter{0}", chapter.Id));
        }
    }

    protected void PrepareCache() {
        uiScrollView = transform.Find("ListAnchor/Tween/Scroll View").GetComponent<UIScrollView>();
        uiScrollBar = transform.Find("ListAnchor/Tween/Scroll Bar").GetComponent<UIScrollBar>();
        uiGrid = uiScrollView.transform.Find("grid").GetComponent<UIGrid>();
        listItemPrefab = UnityEngine.Resources.Load<UnityEngine.GameObject>("Quest/Prefabs/EventListItem");
    }

    protected void PreparePart() {
        var tween = transform.Find("ListAnchor/Tween").gameObject;
        // The list tween slides in horizontally from x 1000 to x 0.
        AddPart(tween, transform.TransformPoint(new UnityEngine.Vector3(1000, 0, 0)), transform.TransformPoint(new UnityEngine.Vector3(0, 0, 0)));
    }

    protected void PrepareList() {
        itemList = new List<EventListItem>(chapterList.Count);
        
        chapterList.ForEachWithIndex((chapter, index) => {
            EventListItem eventListItem = CreateListItem(index);
            eventListItem.PrepareSubStoryChapterItem(chapter);
            eventListItem.SetOnClick(() => {
                // Pushing this page first lets the user come back to it, and Teardown records the
                // scroll position before the items are removed.
                Page.stack.Push(this);
                Teardown();

                var anchor = new Anchor(0, 193, 0, -193);
                var go = PreparePrefab("Quest/Prefabs", "StageSelect", Page.manager.L2Object, anchor);
                var page = go.GetComponent<SubStoryAreaSelectPage>();
                // Prepare(int) sets the chapter id before the area page runs its normal prepare
                // flow.
                page.Prepare(chapter.Id);
            });

            itemList.Add(eventListItem);
        }, 0);
    }

    private EventListItem CreateListItem(int index) {
        // Each item starts at y equal to cellHeight times its index, before the grid's Reposition
        // pass.
        var localPosition = new UnityEngine.Vector3(0, uiGrid.cellHeight * index);
        var gameObject = NGUITools.AddChild(uiGrid.gameObject, listItemPrefab);
        gameObject.transform.localPosition = localPosition;

        return gameObject.GetComponent<EventListItem>();
    }
}
