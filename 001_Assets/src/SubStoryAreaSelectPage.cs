/*
 * Shows the areas of one chapter as a scrolling list, highest area id first, where each entry
 * opens the stage select page for its area. A caller must set the chapter id through Initialize or
 * Prepare(int) before Prepare runs. Prepare collects the chapter's areas and caches the scene
 * objects. It then queues banner fetches and, once they load, builds the items, lays out the grid
 * and slides the page in. Teardown destroys the items and slides the page out.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;

public class SubStoryAreaSelectPage : StageQuestSelectPageBase {
    private UIScrollView uiScrollView = null;
    private UIGrid uiGrid = null;
    private Transform tweenTransform = null;

    private int chapterId;
    private List<Area> areaList;
    private List<EventChapterListItem> itemList;
    public CustomData customData;

    /// <summary>
    /// Looks the chapter up in ChapterMap by chapterId on every access, so it reflects whatever the
    /// map holds at that moment.
    /// </summary>
    private Chapter Chapter { get { return SingletonMonoBehaviour<UserService>.Instance.ChapterMap[chapterId]; } }

    public void Initialize(int chapterId) {
        this.chapterId = chapterId;
    }

    public void Prepare(int chapterId) {
        Initialize(chapterId);
        Prepare();
    }

    public override void Prepare() {
        // This call is balanced by RestituteEnergy, which runs only after the slide-in animation
        // completes.
        SingletonMonoBehaviour<PerformanceService>.Instance.WasteEnergy(this);
        UseSubHeader("クエスト選択");
        UseQuestBackground(1);
        UseBGM(PageBgm.MyPage);
        PrepareOnce();
        // PrepareCache has to run before PreparePart, because PreparePart reads the tweenTransform
        // that it finds.
        PrepareCache();
        PreparePart();

        PrepareAssetBundle().Done(() => {
            tweenTransform.gameObject.SetActive(true);
            // The info panel shows the area with the smallest DisplayOrder, whatever the
            // descending id order of the list.
            areaInformation.PrepareChapter(
                areaList.MinBy(area => area.Master.DisplayOrder)
            );
            PrepareList();
            Prepared();
            Enable();
                                
            // The grid is laid out only after PrepareList has added every item, and then the view
            // scrolls back to its start.
            uiGrid.Reposition();
            uiScrollView.ResetPosition();

            SlideInPage().Done(() => {
                Page.manager.EnableAllButtons();
                SingletonMonoBehaviour<PerformanceService>.Instance.RestituteEnergy(this);
            });
        });
    }

    public override void Teardown() {
        TeardownList();
        SlideOutPage();
    }

    /// <summary>
    /// Keeps only the areas whose ChapterId matches, sorted by Id from high to low; for example ids
    /// 3, 7, 5 become 7, 5, 3.
    /// </summary>
    public void PrepareOnce() {
        areaList =
            SingletonMonoBehaviour<UserService>.Instance.AreaMap.Values
                .Where(area => area.ChapterId == chapterId)
                .ToList();

        // 降順に並べる
        areaList.Sort((a, b) => b.Id - a.Id);
    }

    protected override void PrepareAssetBundleCore() {
        // These calls only queue paths, and PrepareAssetBundle loads them before its Done callback
        // runs.
        SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(AssetPath.GetQuestStageSelectArea(chapterId));
        SingletonMonoBehaviour<ResourceService>.Instance.WillFetch("sprites/quest/stageselect/default");
    }

    protected override void PrepareCache() {
        base.PrepareCache();

        tweenTransform = transform.Find("EventChapterListAnchor/Tween");
        uiScrollView = tweenTransform.FindComponent<UIScrollView>("Scroll View");
        uiGrid = uiScrollView.transform.FindComponent<UIGrid>("grid");
    }

    protected void PreparePart() {
        // The tween slides in from 1000 units to the right, at a height of -115, to its resting x
        // of 0.
        AddPart(tweenTransform.gameObject, transform.TransformPoint(new Vector3(1000f, -115f, 0f)), transform.TransformPoint(new Vector3(0, -115f, 0f)));
    }

    protected void PrepareList() {
        itemList = new List<EventChapterListItem>(areaList.Count);

        areaList.ForEachWithIndex((area, index) => {
            EventChapterListItem eventChapterListItem = CreateListItem(index);
            eventChapterListItem.PrepareSubStoryAreaItem(area);
            eventChapterListItem.SetOnClick(() => {
                // Resets the saved scroll position of the clicked area to 0 before the stage page
                // opens for that area in solo mode.
                SingletonMonoBehaviour<UserService>.Instance.SaveAreaSelectPosition(area, 0f);
                PushQuestSelectPage<StageSelectPage>((StageSelectPage page) => {
                    page.Prepare(Battle.GameType.Solo, area.Id);
                });
            });

            itemList.Add(eventChapterListItem);
        }, 0);
    }

    /// <summary>
    /// This sets itemList to null, so a second teardown without a PrepareList in between would
    /// throw on the foreach.
    /// </summary>
    protected void TeardownList() {
        foreach (var item in itemList) {
            item.Teardown();
            UnityEngine.Object.Destroy(item.gameObject);
        }

        itemList.Clear();
        itemList = null;
    }

    private EventChapterListItem CreateListItem(int index) {
        // The starting y is cellHeight times index; with cellHeight 120, index 2 starts at y 240
        // before the grid's Reposition pass.
        var localPosition = new Vector3(0, uiGrid.cellHeight * index);
        var gameObject = NGUITools.AddChild(uiGrid.gameObject, customData.listItemPrefab);
        // The object is named after its index.
        gameObject.name = string.Format("{0}", index);
        gameObject.transform.localPosition = localPosition;

        return gameObject.GetComponent<EventChapterListItem>();
    }

    /// <summary>
    /// Serializable so that Unity can assign the item prefab in the inspector.
    /// </summary>
    [Serializable]
    public class CustomData {
        public GameObject listItemPrefab;
    }
}
