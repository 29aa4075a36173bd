/*
 * Lists the chapters flagged as limited quests whose master data is not disabled, and each opens a
 * LimitedQuestAreaSelectPage for its chapter. The same chapter query runs twice, once in
 * PrepareAssetBundleCore to queue the banners and once in AddLimitedQuestItems to build the items.
 * Both passes therefore see the same chapters only if ChapterMap does not change in between. The
 * scroll bar value is saved in Teardown and restored in the next Prepare when the list can scroll.
 * Items are found through the component hierarchy rather than a stored list.
 */
using System.Linq;
using UnityEngine;

public class TrialQuestChapterSelectPage : Page {
    private UIScrollView uiScrollView = null;
    private UIScrollBar uiScrollBar = null;
    private UIGrid uiGrid = null;
    private GameObject questListItemPrefab = null;

    /// <summary>
    /// Holds the scroll bar value from the last Teardown; 0 skips the restore step in Prepare.
    /// </summary>
    private float scrollPosition;

    public override void Prepare() {
        // This is paired with RestituteEnergy inside the slide-in completion callback.
        SingletonMonoBehaviour<PerformanceService>.Instance.WasteEnergy(this);
        UseBackground("Quest/TrialTowerBG", false);
        UseBGM(PageBgm.MyPage);
        UseQuestSubHeader(ChapterType.SubStory);

        PrepareAssetBundle().Done(() => {
            PrepareCache();
            PreparePart();
            PrepareList();
            Prepared();
            Enable();

            uiGrid.Reposition();
            uiScrollView.ResetPosition();

            // Restores the saved position only when it is nonzero and the list is taller than the
            // view.
            if (scrollPosition != 0 && uiScrollView.shouldMoveVertically) {
                uiScrollView.MovePositionY(scrollPosition);
            }

            SlideInAll().Done(() => {
                SingletonMonoBehaviour<PerformanceService>.Instance.RestituteEnergy(this);
            });
        });
    }

    public override void Teardown() {
        // Captures the scroll position before the items are destroyed, or 0 when the list cannot
        // scroll vertically.
        scrollPosition = uiScrollView.shouldMoveVertically ?
            uiScrollBar.value :
            0f;

        // With no includeInactive argument, Unity returns only active EventListItem components, so
        // an inactive item would stay in place.
        EventListItem[] itemList = transform.GetComponentsInChildren<EventListItem>();
        foreach (EventListItem item in itemList) {
            item.Teardown();
            UnityEngine.Object.Destroy(item.gameObject);
        }

        SlideOutAll().Done(Disable);
    }

    protected override void PrepareAssetBundleCore() {
        var limitedQuestChapters = SingletonMonoBehaviour<UserService>.Instance.ChapterMap.Values
                .Where(chapter => chapter.IsLimitedQuest && !chapter.Master.Disabled).ToList();
        foreach (Chapter chapter in limitedQuestChapters) {
            // Builds the banner path from the chapter id; chapter 4 gives
            // "Sprites/Quest/Banner/Chapter4".
            var bannerPath = string.Format("Sprites/Quest/Banner/Chapter{0}", chapter.Id);
            SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(bannerPath);
        }
    }

    protected void PrepareCache() {
        uiScrollView = transform.Find("AreaAnchor/Tween/Scroll View").GetComponent<UIScrollView>();
        uiScrollBar = transform.Find("AreaAnchor/Tween/Scroll Bar").GetComponent<UIScrollBar>();
        uiGrid = uiScrollView.transform.Find("grid").GetComponent<UIGrid>();
        questListItemPrefab = Resources.Load<GameObject>("Quest/Prefabs/EventListItem");
    }

    protected void PreparePart() {
        var tween = transform.Find("AreaAnchor/Tween").gameObject;
        AddPart(tween, transform.TransformPoint(new Vector3(1000, 0, 0)), transform.TransformPoint(new Vector3(0, 0, 0)));
    }

    protected void PrepareList() {
        AddLimitedQuestItems();
    }

    private void AddLimitedQuestItems() {
        // This runs the same filter as PrepareAssetBundleCore, so the items match the banners
        // queued earlier.
        var limitedQuestChapters = SingletonMonoBehaviour<UserService>.Instance.ChapterMap.Values
                .Where(chapter => chapter.IsLimitedQuest && !chapter.Master.Disabled).ToList();
        limitedQuestChapters.ForEach(limitedQuestChapter => {
            var eventListItem = CreateEventListItem();
            eventListItem.PrepareOpenLimitedQuestListItem(limitedQuestChapter);
            eventListItem.SetOnClick(() => {
                // Pushing this page and tearing it down saves the scroll position for when the
                // user returns.
                Page.stack.Push(this);
                Teardown();
                
                var anchor = new Anchor(0, 0, 0, 0);
                var go = PreparePrefab("Quest/Prefabs", "StageSelect", Page.manager.L2Object, anchor);
                var page = go.GetComponent<LimitedQuestAreaSelectPage>();
                page.Prepare(limitedQuestChapter.Id);
            });
        });
    }

    private EventListItem CreateEventListItem() {
        // The y position comes from the number of children already in the grid: the first item
        // starts at 0 and the second at cellHeight.
        var localPosition = new Vector3(0, uiGrid.cellHeight * uiGrid.GetChildList().Count);
        var gameObject = NGUITools.AddChild(uiGrid.gameObject, questListItemPrefab);
        gameObject.transform.localPosition = localPosition;

        return gameObject.GetComponent<EventListItem>();
    }
}
