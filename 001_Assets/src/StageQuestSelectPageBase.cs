/*
 * Base page shared by the stage list and the quest (difficulty) list. It caches child transforms
 * found by fixed paths and builds a slide part for the area panel. It also queues asset bundles
 * and handles slide in and out. PushQuestSelectPage sets IsTransitionInPrefab while the current
 * page pauses, so the Teardown it triggers leaves the area panel in place.
 */
using System;
using UnityEngine;

public class StageQuestSelectPageBase : Page
{
    /// <summary>
    /// The two positions differ only in x (1000 hidden, 0 shown), and IsHiddenAreaInformation
    /// compares only x.
    /// </summary>
    protected readonly static Vector3 AREA_INFORMATION_POS_HIDE = new Vector3(1000, 260, 0);
    protected readonly static Vector3 AREA_INFORMATION_POS_SHOW = new Vector3(0, 260, 0);

    protected Area area;

    protected Battle.GameType gameType;

    public bool IsTransitionInPrefab { get; private set; }

    /// <summary>
    /// Only a Solo switch status maps to Solo; any other status maps to Multi.
    /// </summary>
    public Battle.GameType SwitchGameType
    {
        get
        {
            var x = areaInformation.soloMultiSwitch.Status == SoloMultiSwitch.Position.Solo
                    ? Battle.GameType.Solo
                    : Battle.GameType.Multi;
            return x;
        }
    }

    protected AreaInformation areaInformation;
    protected Page.Part areaInformationSlidePart;

    protected Transform questTweenTransform;
    protected Transform stageTweenTransform;

    protected UIScrollView stageScrollView;
    protected UIGrid stageGrid;

    protected UIScrollView difficultyScrollView;
    protected UIGrid difficultyGrid;

    public bool IsHiddenAreaInformation
    {
        get
        {
            var position = areaInformation.tweenTransform.localPosition;
            // This is an exact comparison, so a panel part-way through a slide does not count as
            // hidden, and SlideInAreaInformation does not start it again.
            return position.x == AREA_INFORMATION_POS_HIDE.x;
        }
    }

    protected override void PrepareAssetBundleCore()
    {
        SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(AssetPath.GetQuestStageSelectArea(area));

        SingletonMonoBehaviour<ResourceService>.Instance.WillFetch("sprites/quest/stageselect/difficultylevel");
        SingletonMonoBehaviour<ResourceService>.Instance.WillFetch("sprites/quest/stageselect/default");

        // One bundle request is queued per clear bonus item of the area.
        foreach (var bonus in area.AreaClearBonuses) {
            Item.WillFetchAssetBundle((ItemType)bonus.Item.TypeId, bonus.Item.ChildMasterId, bonus.Item.Params);
        }
    }

    protected virtual void PrepareCache()
    {
        // These are fixed child paths; if one is missing, Find returns null and the chained
        // GetComponent call throws.
        areaInformation = base.transform.FindComponent<AreaInformation>("AreaInformationAnchor");
        stageTweenTransform = base.transform.Find("StageListAnchor/Tween");
        stageScrollView = stageTweenTransform.Find("Scroll View").GetComponent<UIScrollView>();
        stageGrid = stageScrollView.transform.Find("grid").GetComponent<UIGrid>();
        questTweenTransform = base.transform.Find("DifficultyAnchor/Tween");
        difficultyScrollView = questTweenTransform.Find("Scroll View").GetComponent<UIScrollView>();
        difficultyGrid = difficultyScrollView.transform.Find("grid").GetComponent<UIGrid>();

        var part = areaInformation.tweenTransform.gameObject;
        areaInformationSlidePart = new Part(part, base.transform.TransformPoint(AREA_INFORMATION_POS_HIDE), base.transform.TransformPoint(AREA_INFORMATION_POS_SHOW));
    }

    protected void PrepareAreaInformation(Area area, bool isMultiSwitchActive)
    {
        areaInformation.Prepare(area, isMultiSwitchActive);
    }

    protected void SlideInAreaInformation()
    {
        if (IsHiddenAreaInformation) {
            SlideIn(areaInformationSlidePart);
        }
    }

    protected Promises.Promise SlideInPage()
    {
        SlideInAreaInformation();
        return SlideInAll();
    }

    /// <summary>
    /// The area panel stays and the page stays enabled in two cases. One is a push to a nested
    /// page. The other is going back when the page on top of the stack is another select page; for
    /// example, returning from the quest list to the stage list. Otherwise the panel slides out,
    /// and Disable runs once all parts finish sliding, on success or failure.
    /// </summary>
    protected Promises.Promise SlideOutPage()
    {
        var disable = true;
        if (IsTransitionInPrefab) {
            disable = false;
        } else if (Page.IsBackTransition) {
            var prevPage = Page.stack.Peek();
            if (prevPage is StageQuestSelectPageBase) {
                disable = false;
            }
        }

        if (disable) {
            SlideOut(areaInformationSlidePart);
        }
        return SlideOutAll().Always(() => {
            if (disable) {
                Disable();
            }
        });
    }

    protected T PushQuestSelectPage<T>(Action<T> constructor) where T : StageQuestSelectPageBase
    {
        // While this flag is set, the OnPause below reaches SlideOutPage with the panel kept.
        IsTransitionInPrefab = true;

        // 次の画面から戻ったときに復帰できるようにスタックに積む
        Page.stack.Push(this);

        OnPause();

        var anchor = new Anchor(0, 0, 0, 0);
        // Both page types are built from the same StageSelect prefab.
        var page = PreparePagePrefab<T>("Quest/Prefabs", "StageSelect", Page.manager.L2Object, anchor);

        if (constructor != null) {
            constructor(page);
        }

        // Cleared only after the constructor runs.
        IsTransitionInPrefab = false;

        return page;
    }

    protected virtual void OnPause()
    {
        Teardown();
    }
}
