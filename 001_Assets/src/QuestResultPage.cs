/*
 * Shows the result screen after a quest and then routes the player to the next page.
 * Prepare(parameters) unpacks the quest outcome. A failed quest goes straight to navigation, while
 * a cleared one preloads assets and slides the result panel in. The reveal then runs as a chain of
 * steps: coin count-up, experience gauge with rank-ups, item panel, art eggs, friend popups, then
 * buttons and an event or score popup. Each step stores in touchDelegate the action that OnPress
 * runs, so a tap either skips an animation or advances to the next step. Teardown and OnAgainClick
 * apply response.Updates to the user data before leaving; Teardown may play a story first and
 * picks the destination page by chapter type.
 */
using API;
using System;
using System.Collections;
using System.Collections.Generic;
using UniLinq;
using UniRx;
using UnityEngine;

public class QuestResultPage : Page
{
    /// <summary>
    /// Event that navigation is handed to for event chapters. OnResultFinished resets it to null,
    /// and the score and event-point coroutines may then set it. On a failed quest,
    /// ChangeAfterQuestPageWhenEvent looks it up by chapter instead.
    /// </summary>
    private EventContext EventContext { get; set; }

    public QuestResultResponse response;

    /// <summary>
    /// Rank thresholds from response.NextExps, in order. ShowExp dequeues one per gauge segment,
    /// and RankUp peeks at the next one.
    /// </summary>
    private Queue<int> expQueue;
    public Queue<int> staminaQueue;
    public Queue<int> friendLimitQueue;
    /// <summary>
    /// Drop ids obtained for the first time. PrepareItem uses it to flag the matching item and art
    /// parts.
    /// </summary>
    private List<int> firstGetIds;
    /// <summary>
    /// Gained experience still to animate. ShowExp subtracts the part used up by each segment that
    /// reaches a threshold.
    /// </summary>
    private int exp;
    /// <summary>
    /// Experience the gauge starts from. After the first segment ShowExp sets it to 0, so later
    /// segments start from an empty gauge.
    /// </summary>
    private int userExp;
    /// <summary>
    /// Threshold of the rank being animated, and the denominator of the gauge ratio in OnUpdateExp.
    /// </summary>
    private int currentNextExp;
    /// <summary>
    /// Set by ShowExp when a segment reaches its threshold. The next ShowExp call consumes it by
    /// running RankUp instead of animating.
    /// </summary>
    private bool rankUp;
    /// <summary>
    /// Player coin before the count-up, so OnUpdateCoin can set the total to this base plus the
    /// animated amount.
    /// </summary>
    private int originalCoin;
    /// <summary>
    /// Action the next press runs through OnPress. Each reveal step replaces it, and while it is
    /// null presses do nothing.
    /// </summary>
    private Action touchDelegate;
    public GameObject rankUpPrefab;

    private Companion companion;
    private Battle.GameType gameType;
    private bool isFirstClear;
    private bool isClear;
    public bool isMasterClient;

    /// <summary>
    /// Most item parts built in the grid; item drops past this count are not shown.
    /// </summary>
    private static readonly int ITEM_MAX = 15;
    /// <summary>
    /// Number of fixed art slots, the child objects named 1 to 5 under QuestResult/Art. Art drops
    /// past this count are neither shown nor animated.
    /// </summary>
    private static readonly int ART_MAX = 5;

    private GameObject dropItemObject;
    private GameObject dropArtObject;
    private List<DropArtPart> dropArtPartList;
    private List<DropItemResponse> itemRewardList;
    private List<DropItemResponse> artRewardList;

    private Dictionary<string, object> parameters;

    private Int32 questId;

    private bool HasStory
    {
        get
        {
            return response.Story != null;
        }
    }

    /// <summary>
    /// Destination area: after a clear with a next area in the response, that next area; otherwise
    /// the area played. Example: clearing area 10 with NextArea 11 gives 11, and a failed run in
    /// area 10 gives 10.
    /// </summary>
    private Int32 AreaId
    {
        get
        {
            return isClear && response.NextArea != null ? response.NextArea.Id : response.AreaId;
        }
    }

    #region parts
    /// <summary>
    /// Registers the result panel as a part that slides horizontally from offset 1000 to 0;
    /// SlideInAll and SlideOutAll then animate it.
    /// </summary>
    void PreparePart()
    {
        GameObject result = transform.Find("QuestResult/Result").gameObject;
        Page.Part resultPart = Page.Part.MoveHorizontal(result, 1000, 0);
        AddPart(resultPart, false);
    }
    #endregion parts

    public void Prepare(Dictionary<string, object> parameters)
    {
        // PrepareParameters must run first. It sets isClear and, only on a clear, the fields that
        // the later prepare steps read.
        PrepareParameters(parameters);
        {
            if (isClear)
            {
                // Order matters. PrepareCache finds the item and art objects that Prepare() and
                // PrepareItem use later, and PrepareExp sets currentNextExp before drawing the
                // gauge.
                PrepareCache();
                PrepareTitle();
                PrepareExp();
                Prepare();
            }
            else
            {
                // A failed quest shows no result screen; the loading overlay covers the switch to
                // the destination page.
                SingletonMonoBehaviour<LoadingManager>.Instance.Show(LoadingType.Scene);
                ChangeAfterQuestPage(gameType, AreaId);
            }
        }
    }

    public override void Prepare()
    {
        SingletonMonoBehaviour<PerformanceService>.Instance.WasteEnergy(this);
        {
            // Without a response there is nothing to show. Teardown then skips the user update
            // and, after sliding out, returns without opening another page.
            if (response == null)
            {
                Teardown();
                return;
            }

            SingletonMonoBehaviour<LoadingManager>.Instance.Show(LoadingType.Scene);
            HideFooter();
            HideSubFooter();
            UseBGM(PageBgm.MyPage);
            UseBackground("MyPage/Common");

            // Everything below waits for the asset preload registered in PrepareAssetBundleCore,
            // so drop icons, companion images and multiplayer user icons are available when drawn.
            PrepareAssetBundle().Done(() =>
            {
                SingletonMonoBehaviour<LoadingManager>.Instance.Hide();
                // Both panels start hidden; ShowItem and ShowArt activate them later in the
                // reveal.
                dropItemObject.SetActive(false);
                dropArtObject.SetActive(false);
                PreparePart();
                PrepareItem();
                PrepareCoin();
                transform.Find("QuestResult").gameObject.SetActive(true);
                // Manager buttons stay disabled until Teardown or OnAgainClick enables them again.
                manager.DisableAllButtons();
                Prepared();
                Enable();
                SlideInAll().Done(() =>
                {
                    // The reveal chain starts only once the panel has finished sliding in.
                    ShowCoin();
                    SingletonMonoBehaviour<PerformanceService>.Instance.RestituteEnergy(this);
                });
            });
        }
    }

    protected override void PrepareAssetBundleCore()
    {
        // Each drop registers its own asset bundle; unit drops also register the hero
        // illustration.
        foreach (var dropItem in response.DropItems)
        {
            var itemType = (ItemType)dropItem.TypeId;
            Item.WillFetchAssetBundle(itemType, dropItem.ChildMasterId, (Dictionary<string, object>)dropItem.Params);
            if (itemType == ItemType.Unit)
            {
                SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(Unit.GetIllustAssetBundlePath(UnitType.Hero, dropItem.ChildMasterId));
            }
        }
        // キャラを使用して戦う場合のプリフェッチ
        if (companion != null && !companion.IsNPC)
        {
            SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(companion.HelperUnit.IconPath);
            SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(companion.Degree.AssetBundlePath);
        }
        SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(MyPageManager.AWAKE_ASSET_BUNDLE_PATH);

        // マルチプレイの場合マルチプレイに参加していたユーザの画像をfetch
        if (response.MultiResult != null)
        {
            foreach (var user in response.MultiResult.Users)
            {
                // Registers each participant's leader icon, by leader unit master id, and their
                // degree image.
                var path = UnitAssetPath.GetIconAssetBundle(user.LeaderUnit.Master.Id);
                SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(path);
                SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(new Degree(user.Degree).AssetBundlePath);
            }
        }
    }

    #region tasks
    /// <summary>
    /// Builds both reward panels from response.DropItems. Drops with UseItemList become
    /// DropItemPart children of the grid, capped at ITEM_MAX, and drops with UseUnitList fill the
    /// fixed art slots, capped at ART_MAX. A part gets a first-get flag when its drop Id is in
    /// firstGetIds. Must run after PrepareCache and PrepareParameters.
    /// </summary>
    private void PrepareItem()
    {
        //ドロップアイテムの処理
        itemRewardList = response.DropItems.FindAll((dropItem) => dropItem.UseItemList);
        UIGrid grid = dropItemObject.transform.FindComponent<UIGrid>("Grid");
        GameObject dropItemPart = UnityEngine.Resources.Load<GameObject>("Quest/Prefabs/DropItemPart");
        // Example: 20 item drops build 15 parts, and the loop stops at index 15.
        for (int i = 0; i < itemRewardList.Count; i++)
        {
            if (i >= ITEM_MAX)
            {
                break;
            }

            DropItemResponse dropItemResponse = itemRewardList[i];
            var isFirstGet = firstGetIds.Contains(dropItemResponse.Id);
            GameObject go = NGUITools.AddChild(grid.gameObject, dropItemPart);
            DropItemPart dropItem = NGUITools.AddMissingComponent<DropItemPart>(go);
            dropItem.Prepare();
            dropItem.Draw(dropItemResponse, isFirstGet);
            dropItem.gameObject.SetActive(true);
        }
        // Lays out the grid once, after all children have been added.
        grid.Reposition();

        //オヤの処理
        dropArtPartList = new List<DropArtPart>();
        // Slot names start at 1, so list index 0 maps to child "1".
        for (int i = 1; i <= ART_MAX; i++)
        {
            DropArtPart dropArtPart = NGUITools.AddMissingComponent<DropArtPart>(dropArtObject.transform.Find(i.ToString()).gameObject);
            dropArtPartList.Add(dropArtPart);
        }
        // Every slot is hidden before the art drops are drawn into the first ones.
        dropArtPartList.ForEach((dropItem) => dropItem.gameObject.SetActive(false));
        artRewardList = response.DropItems.FindAll(dropItem => dropItem.UseUnitList);
        artRewardList.ForEachWithIndex((dropItemResponse, index) =>
        {
            if (index >= ART_MAX)
            {
                return;
            }

            DropArtPart dropArtPart = dropArtPartList[index];
            var isFirstGet = firstGetIds.Contains(dropItemResponse.Id);
            dropArtPart.Prepare();
            dropArtPart.Show(dropItemResponse, isFirstGet);
        });
    }

    /// <summary>
    /// Leaves the result screen. It applies response.Updates to user data, slides everything out
    /// and re-enables the manager buttons. It then either plays the response's story first or goes
    /// straight to ChangeAfterQuestPage.
    /// </summary>
    public override void Teardown()
    {
        // TOPでレスポンスの結果を反映
        if (response != null)
        {
            SingletonMonoBehaviour<UserService>.Instance.UpdateFromResponse(response.Updates);
        }

        TouchDisable();
        SlideOutAll().Done(() =>
        {
            Disable();
            manager.EnableAllButtons();
            if (response == null)
            {
                return;
            }

            // Copied into locals before the asynchronous story steps, so navigation uses the
            // values read at this point.
            var gameType = this.gameType;
            var areaId = AreaId;
            if (HasStory)
            {
                SingletonMonoBehaviour<LoadingManager>.Instance.Show(LoadingType.Scene);
                SingletonMonoBehaviour<StoryService>.Instance.Prepare(response.Story);
                // The story's resources are fetched first. The overlay is hidden whether the fetch
                // succeeds or fails, and the story plays only after a successful fetch.
                SingletonMonoBehaviour<ResourceService>.Instance.Fetch().Always(() =>
                {
                    // ストーリーを再生する前にローディング結果を解除する
                    SingletonMonoBehaviour<LoadingManager>.Instance.Hide();
                }).Done(() =>
                {
                    SingletonMonoBehaviour<StoryService>.Instance.Play().Done(() =>
                    {
                        ChangeAfterQuestPage(gameType, areaId);
                    });
                });
            }
            else
            {
                ChangeAfterQuestPage(gameType, areaId);
            }
        });
    }

    /// <summary>
    /// Last step of the reveal. It shows the buttons, stops presses from doing anything and clears
    /// EventContext. It then opens at most one follow-up popup: event points take precedence over
    /// delivery event points, and those over a score.
    /// </summary>
    private void OnResultFinished()
    {
        ShowButtons();
        touchDelegate = null;
        EventContext = null;

        if (response.EventPointResult != null)
        {
            StartCoroutine(ShowEventQuestResultCoroutine());
        }
        else if (response.DeliveryEventPointResult != null)
        {
            StartCoroutine(ShowDeliveryEventQuestResultCoroutine());
        }
        else if (response.Score != null)
        {
            StartCoroutine(ShowQuestScoreCoroutine());
        }
    }

    private void PrepareCache()
    {
        dropItemObject = transform.Find("QuestResult/Item").gameObject;
        dropArtObject = transform.Find("QuestResult/Art").gameObject;
    }

    /// <summary>
    /// Picks the page to open after the result. During the tutorial it only advances the tutorial
    /// step. Otherwise it clears the page stack and dispatches on the type of the chapter that owns
    /// the area; any other type goes home.
    /// </summary>
    private void ChangeAfterQuestPage(Battle.GameType gameType, Int32 areaId)
    {
        if (SingletonMonoBehaviour<TutorialService>.Instance.IsTutorial())
        {
            ProgressTutorialStep();
            return;
        }

        stack.Clear();
        var area = SingletonMonoBehaviour<UserService>.Instance.AreaMap[areaId];
        var chapter = SingletonMonoBehaviour<UserService>.Instance.ChapterMap[area.Master.ChapterId];
        switch (chapter.Type)
        {
            case ChapterType.MainStory:
                ChangeAfterQuestPageWhenMainStory(gameType, area);
                break;
            case ChapterType.WeekQuest:
                ChangeAfterQuestPageWhenWeekQuest(gameType, area);
                break;
            case ChapterType.SubStory:
                ChangeAfterQuestPageWhenSubStory(gameType, area);
                break;
            case ChapterType.Event:
                ChangeAfterQuestPageWhenEvent(gameType, area);
                break;
            case ChapterType.Multi:
                manager.OnMultiTap();
                break;
            case ChapterType.Limited:
                ChangeAfterQuestPageWhenLimitedQuest(gameType, area);
                break;
            default:
                manager.OnHomeTap();
                break;
        }
    }

    /// <summary>
    /// With a next chapter or next area in the response, opens the chapter/area select with those
    /// ids, using 0 for an absent one. Otherwise it opens the stage select of the played area and
    /// pushes the chapter/area select onto the stack beneath it without preparing it.
    /// </summary>
    private void ChangeAfterQuestPageWhenMainStory(Battle.GameType gameType, Area area)
    {
        var hasNextChapter = response.NextChapter != null;
        var hasNextArea = response.NextArea != null;
        {
            var container = new Anchor(0, 0, 0, 0);
            var page = PreparePrefab("Quest/Prefabs", "MainStoryChapterAreaSelect", manager.L2Object, container);
            var selectPage = page.GetComponent<ChapterAreaSelectPage>();

            if (hasNextChapter || hasNextArea)
            {
                var nextChapterId = 0;
                var nextAreaId = 0;
                if (hasNextChapter)
                {
                    nextChapterId = response.NextChapter.Id;
                }
                if (hasNextArea)
                {
                    nextAreaId = response.NextArea.Id;
                }

                selectPage.Prepare(gameType, nextChapterId, nextAreaId, response.IsChapter1FirstClear, response.ChoiceOfLizaGajeruState);
            }
            else
            {
                var c1 = new Anchor(0, 0, 0, 0);
                var p1 = PreparePrefab("Quest/Prefabs", "StageSelect", manager.L2Object, c1);
                var p2 = p1.GetComponent<StageSelectPage>();

                stack.Push(selectPage);
                p2.Prepare(gameType, area.Id);
            }
        }
    }

    private void ChangeAfterQuestPageWhenWeekQuest(Battle.GameType gameType, Area area)
    {
        var container = new Anchor(0, 0, 0, 0);
        var page = PreparePrefab("Quest/Prefabs", "WeekQuestAreaSelect", manager.L2Object, container);
        var selectPage = page.GetComponent<WeekQuestAreaSelectPage>();
        selectPage.Prepare();
    }

    /// <summary>
    /// Pushes three pages in order: trial quest select, sub-story chapter select, then the area
    /// select. It then prepares the stage select of the played area on top. The area select and the
    /// stage select are two components of the same StageSelect prefab instance.
    /// </summary>
    private void ChangeAfterQuestPageWhenSubStory(Battle.GameType gameType, Area area)
    {
        {
            var container = new Anchor(0, 0, 0, 0);
            var page = PreparePrefab("Quest/Prefabs", "TrialQuestSelect", manager.L2Object, container);
            var selectPage = page.GetComponent<TrialQuestSelectPage>();

            stack.Push(selectPage);
        }

        //クエストチャプター選択の導入
        {
            var container = new Anchor(0, 0, 0, 0);
            var page = PreparePrefab("Quest/Prefabs", "SubStoryChapterSelect", manager.L2Object, container);
            var selectPage = page.GetComponent<SubStoryChapterSelectPage>();

            stack.Push(selectPage);
        }

        {
            var container = new Anchor(0, 0, 0, 0);
            var page = PreparePrefab("Quest/Prefabs", "StageSelect", manager.L2Object, container);
            var areaSelectPage = page.GetComponent<SubStoryAreaSelectPage>();
            areaSelectPage.Initialize(area.ChapterId);
            stack.Push(areaSelectPage);

            var selectPage = page.GetComponent<StageSelectPage>();
            selectPage.Prepare(gameType, area.Id);
        }
    }

    //イベントの戻り先の画面を場合分け
    private void ChangeAfterQuestPageWhenEvent(Battle.GameType gameType, Area area)
    {
        // On a clear, the context comes only from the follow-up popups started by
        // OnResultFinished; when none of them sets it, the player goes home.
        if (!isClear)
        {
            this.EventContext = SingletonMonoBehaviour<UserService>.Instance.GetEventByChapter(area.ChapterId);
        }
        if (this.EventContext == null)
        {
            manager.OnHomeTap();
            return;
        }

        this.EventContext.ChangeAfterQuestPage(manager, gameType, area);
    }

    /// <summary>
    /// Same layering as the sub-story case, but with the trial quest chapter select and
    /// LimitedQuestAreaSelectPage.
    /// </summary>
    private void ChangeAfterQuestPageWhenLimitedQuest(Battle.GameType gameType, Area area)
    {
        var c1 = new Anchor(0, 0, 0, 0);
        var p1 = PreparePrefab("Quest/Prefabs", "TrialQuestSelect", manager.L2Object, c1);
        var s1 = p1.GetComponent<TrialQuestSelectPage>();

        stack.Push(s1);

        var c2 = new Anchor(0, 0, 0, 0);
        var p2 = PreparePrefab("Quest/Prefabs", "TrialQuestChapterSelect", manager.L2Object, c2);
        var s2 = p2.GetComponent<TrialQuestChapterSelectPage>();

        stack.Push(s2);

        var c3 = new Anchor(0, 0, 0, 0);
        var p3 = PreparePrefab("Quest/Prefabs", "StageSelect", manager.L2Object, c3);
        var s3 = p3.GetComponent<LimitedQuestAreaSelectPage>();
        s3.Initialize(area.ChapterId);
        stack.Push(s3);

        var s4 = p3.GetComponent<StageSelectPage>();
        s4.Prepare(gameType, area.Id);
    }
    #endregion

    /// <summary>
    /// Presses reach OnPress only while this collider is enabled, since NGUI sends touch events to
    /// colliders.
    /// </summary>
    public void TouchEnable()
    {
        BoxCollider collider = GetComponent<BoxCollider>();
        collider.enabled = true;
    }

    public void TouchDisable()
    {
        BoxCollider collider = GetComponent<BoxCollider>();
        collider.enabled = false;
    }

    #region prepare
    /// <summary>
    /// Reads the required keys questId, response, gameType (boxed as Int32) and isClear;
    /// isMasterClient is optional. On a failed quest it stops after isClear, so the queues,
    /// firstGetIds, companion and isFirstClear stay unset.
    /// </summary>
    private void PrepareParameters(Dictionary<string, object> parameters)
    {
        this.parameters = parameters;
        {
            questId = (Int32)parameters["questId"];
            response = (QuestResultResponse)parameters["response"];
            gameType = (Battle.GameType)(Int32)parameters["gameType"];
            isClear = (Boolean)parameters["isClear"];
            if (!isClear) { return; }

            if (this.parameters.ContainsKey("isMasterClient"))
            {
                isMasterClient = (bool)parameters["isMasterClient"];
            }

            expQueue = new Queue<int>();
            // A null list leaves the queue empty, so ShowExp goes straight to its final wait.
            if (response.NextExps != null)
            {
                foreach (var expObj in response.NextExps)
                {
                    expQueue.Enqueue((Int32)expObj);
                }
            }

            staminaQueue = new Queue<int>();
            if (response.MaxStaminas != null)
            {
                foreach (var stamina in response.MaxStaminas)
                {
                    staminaQueue.Enqueue((Int32)stamina);
                }
            }

            friendLimitQueue = new Queue<int>();
            if (response.MaxFriends != null)
            {
                foreach (var friendLimit in response.MaxFriends)
                {
                    friendLimitQueue.Enqueue((Int32)friendLimit);
                }
            }

            // Ids arrive as boxed objects and are unboxed to int.
            firstGetIds = response.FirstGetIds.ConvertAll<int>(delegate(object id) { return (Int32)id; });
            exp = response.Exp;
            userExp = response.UserExp;
            rankUp = false;
            // Captured before the coin animation starts changing Player.Coin.
            originalCoin = SingletonMonoBehaviour<UserService>.Instance.Player.Coin;
            // companion and isFirstClear are required keys on a clear. companion may be null,
            // which the later checks allow.
            companion = (Companion)parameters["companion"];
            isFirstClear = (Boolean)parameters["isFirstClear"];
        }
    }

    private void PrepareTitle()
    {
        UILabel questTitle = transform.Find("QuestResult/Result/QuestTitle").GetComponent<UILabel>();
        questTitle.text = response.Title;
    }

    private void PrepareExp()
    {
        // Gauge denominator for the first draw; ShowExp replaces it with each dequeued threshold.
        currentNextExp = SingletonMonoBehaviour<UserService>.Instance.Player.NextExp;

        var expObj = transform.Find("QuestResult/Result/EXP");
        UILabel expNumber = expObj.Find("Number").GetComponent<UILabel>();
        expNumber.text = response.Exp.NumberWithDelimiter();

        // Draws the starting gauge at userExp before any animation.
        OnUpdateExp(userExp);
    }

    private void PrepareCoin()
    {
        Transform rewardObj = transform.Find("QuestResult/Result");
        UILabel rewardCoin = rewardObj.Find("Reward/Number").GetComponent<UILabel>();
        UILabel enemyCoin = rewardObj.Find("EnemyDrop/Number").GetComponent<UILabel>();
        UILabel comboCount = rewardObj.Find("ComboBonus/Number").GetComponent<UILabel>();
        UILabel magnification = rewardObj.Find("ComboBonus/Magnification").GetComponent<UILabel>();
        GameObject highScoreAnimation = rewardObj.Find("ComboBonus/HighScore").gameObject;

        ComboBonusResponse comboBonus = response.ComboBonus;
        rewardCoin.text = comboBonus.QuestDrop.NumberWithDelimiter();
        enemyCoin.text = comboBonus.EnemyDrop.NumberWithDelimiter();
        comboCount.text = comboBonus.MaxCombo.NumberWithDelimiter();
        // Rate is shown with one decimal; for example, 1.5 becomes x1.5.
        magnification.text = "x" + comboBonus.ComboRate.ToString("F1");
        highScoreAnimation.SetActive(comboBonus.IsHighScore);
    }
    #endregion prepare

    #region effects
    /// <summary>
    /// First reveal step. It counts the coin label from 0 to response.Coin over 0.5 s, calling
    /// OnUpdateCoin on each update and ShowExp on completion. A press before then destroys the
    /// tween, jumps to the final value and calls ShowExp itself.
    /// </summary>
    private void ShowCoin()
    {
        Hashtable args = iTween.Hash(
            "name", "showCoin",
            "from", 0f,
            "to", (float)response.Coin,
            "time", 0.5f,
            "delay", 0f,
            "onupdate", "OnUpdateCoin",
            "oncomplete", "ShowExp");

        iTween.ValueTo(gameObject, args);

        touchDelegate = delegate ()
        {
            TouchDisable();
            touchDelegate = null;
            iTween tween = GetComponent<iTween>();
            if (tween != null)
            {
                // Removing the tween stops its oncomplete from calling ShowExp a second time.
                GameObject.DestroyImmediate(tween);
            }
            OnUpdateCoin((float)response.Coin);
            ShowExp();
        };

        TouchEnable();
    }

    private void OnUpdateCoin(float value)
    {
        Transform coinObject = transform.Find("QuestResult/Result/Zeru");
        UILabel coin = coinObject.Find("Number").GetComponent<UILabel>();
        coin.text = ((int)value).NumberWithDelimiter();

        // Example: with a base of 1,000 and an animated value of 250, the coin total becomes
        // 1,250, so the total tracks the label.
        SingletonMonoBehaviour<UserService>.Instance.Player.Coin = originalCoin + (int)value;
    }

    /// <summary>
    /// Applies the rank up using the next threshold still queued. It shows the rank-up model under
    /// the L5 object and plays its sound. The next press removes the model and resumes ShowExp. No
    /// tween is started here, so only a press continues.
    /// </summary>
    private void RankUp()
    {
        SingletonMonoBehaviour<UserService>.Instance.Player.RankUp(expQueue.Peek());

        rankUp = false;
        GameObject target = GameObject.Find("L5");
        var rankupObj = NGUITools.AddChild(target, rankUpPrefab);
        RankUpModel rankupModel = rankupObj.GetComponent<RankUpModel>();
        rankupModel.Prepare(this);
        SoundEffect.PlaySE(SingletonMonoBehaviour<AudioService>.Instance, SoundEffect.Key.RankUp);

        touchDelegate = delegate ()
        {
            touchDelegate = null;
            rankupModel.Teardown();

            TouchDisable();
            ShowExp();
        };
    }

    /// <summary>
    /// Animates the gauge one threshold at a time. It is re-entered from each tween's oncomplete,
    /// from presses and from RankUp. Example: userExp 800, exp 500, queue [1000, 2000]. The first
    /// segment goes from 800 to 1000, exp becomes 300 and rankUp is set. The next call runs RankUp,
    /// and after a press the next segment goes from 0 to 300 against 2000. With the queue empty,
    /// the next press moves on to items or arts.
    /// </summary>
    private void ShowExp()
    {
        if (rankUp)
        {
            RankUp();
            return;
        }

        // Ends the gauge. The next press continues to the item panel, or straight to the art step
        // when there are no item drops.
        if (expQueue.Count <= 0)
        {
            touchDelegate = delegate ()
            {
                touchDelegate = null;

                if (itemRewardList.Count > 0)
                {
                    ShowItem();
                }
                else
                {
                    OnShowItemFinished();
                }
            };
            TouchEnable();
            return;
        }

        currentNextExp = expQueue.Dequeue();
        int from = userExp;
        userExp = 0;
        int to = from + exp;
        // The segment stops at the threshold; the rest of exp carries into the next segment after
        // the rank up.
        if (currentNextExp <= to)
        {
            to = currentNextExp;
            exp -= to - from;
            rankUp = true;
        }

        Hashtable hash = iTween.Hash(
            "name", "showExp",
            "from", (float)from,
            "to", (float)to,
            "speed", 1000f,
            "delay", 0f,
            "onupdate", "OnUpdateExp",
            "oncomplete", "ShowExp");

        iTween.ValueTo(gameObject, hash);

        touchDelegate = delegate ()
        {
            TouchDisable();
            touchDelegate = null;

            iTween tween = GetComponent<iTween>();
            if (tween != null)
            {
                GameObject.DestroyImmediate(tween);
            }
            // Jumps the gauge to the segment end; each call's closure holds its own to value.
            OnUpdateExp(to);
            ShowExp();
        };

        TouchEnable();
    }

    /// <summary>
    /// Example: a value of 800 with a threshold of 1000 sets the slider to 0.8 and shows 200
    /// remaining. Player.Exp follows the drawn value.
    /// </summary>
    private void OnUpdateExp(float value)
    {
        Transform expObject = transform.Find("QuestResult/Result/EXP");
        float ratio = (float)value / currentNextExp;
        UISlider slider = expObject.Find("ResultGauge/Slider").GetComponent<UISlider>();
        slider.value = ratio;

        int exp = currentNextExp - (int)value;
        UILabel next = expObject.Find("Next").GetComponent<UILabel>();
        next.text = String.Format("次のランクまで {0}", exp.NumberWithDelimiter());

        SingletonMonoBehaviour<UserService>.Instance.Player.Exp = (int)value;
    }

    /// <summary>
    /// Slides in the item panel and waits for a press before the art step.
    /// </summary>
    private void ShowItem()
    {
        GameObject result = transform.Find("QuestResult/Item").gameObject;
        Page.Part resultPart = Page.Part.MoveHorizontal(result, 850, 0);
        AddPart(resultPart, true);

        result.SetActive(true);
        SlideIn(resultPart);

        TouchEnable();
        touchDelegate = delegate ()
        {
            TouchDisable();
            touchDelegate = null;
            OnShowItemFinished();
        };
    }

    private void OnShowItemFinished()
    {
        if (artRewardList.Count > 0)
        {
            ShowArt();
        }
        else
        {
            OnShowArtFinished();
        }
    }

    /// <summary>
    /// After the art panel slides in, runs StartArtAnimation as an observable. When it completes,
    /// it shows the auto-sell message if the response has one, then continues to OnShowArtFinished.
    /// </summary>
    private void ShowArt()
    {
        GameObject result = transform.Find("QuestResult/Art").gameObject;
        Page.Part resultPart = Page.Part.MoveHorizontal(result, 850, 0);
        AddPart(resultPart, true);

        SlideIn(resultPart).Done(delegate
        {
            IObservable<UniRx.Unit> subscription =
                Observable.FromCoroutine(StartArtAnimation);
            subscription.Subscribe(_ =>
            {
                var auto_message = response.AutoSellZeruArtMessage;
                if (string.IsNullOrEmpty(auto_message))
                {
                    OnShowArtFinished();
                }
                else
                {
                    Popup.Instance.Message(auto_message).Done(() => OnShowArtFinished());
                }
            });
        });

        result.SetActive(true);
    }

    /// <summary>
    /// 敵からドロップしたオヤの数分ループ処理を行う。
    /// </summary>
    private IEnumerator StartArtAnimation()
    {
        // Drops past ART_MAX are skipped because they have no slot.
        for (var i = 0; i < artRewardList.Count; i++)
        {
            if (i >= ART_MAX)
            {
                continue;
            }

            var artReward = artRewardList[i];

            // 目覚めたか否かを取る
            var unitMasterId = artReward.ChildMasterId;
            // A drop counts as awakened when any updated unit in the response has its master id;
            // every updated unit id is looked up in UnitMap.
            var isAwake = this.response.UpdatedUnits
                .Select(userUnitResponse => SingletonMonoBehaviour<UserService>.Instance.UnitMap[userUnitResponse.Id])
                .Any(unit => unit.MasterId == unitMasterId);

            // 取ってきたオヤの分だけループ処理を行う
            yield return PlayArtEggAnimation(i).StartAsCoroutine();

            if (isAwake)
            {
                yield return Page.manager.ShowAwake(unitMasterId).StartAsCoroutine();
                Page.manager.HideAwake();
            }

            // マウスボタン or タッチイベントが発生するまで待機する
            yield return MouseDownOnceStream().StartAsCoroutine();
        }
    }

    /// <summary>
    /// マウスボタン or タッチイベントが発生したら何かする
    /// </summary>
    private IObservable<Int64> MouseDownOnceStream()
    {
        // Completes on the first frame in which Input.GetMouseButtonDown(0) is true.
        return Observable.EveryUpdate().Where(_ => Input.GetMouseButtonDown(0)).First();
    }

    /// <summary>
    /// オヤの数だけ演出を行う。
    /// </summary>
    private IObservable<UniRx.Unit> PlayArtEggAnimation(int index)
    {
        // index is the art drop index, which matches the slot filled in PrepareItem.
        var eggDropArtIcon = dropArtPartList[index];
        return eggDropArtIcon.Play();
    }

    /// <summary>
    /// Story quests offer a friend application for a guest companion; other game types open
    /// MultiFriendPopup with the response. Every branch reaches OnResultFinished.
    /// </summary>
    private void OnShowArtFinished()
    {
        if (gameType == Battle.GameType.Story)
        {
            if (companion != null && companion.IsGuest)
            {
                ShowFriendApplication();
            }
            else
            {
                OnResultFinished();
            }
        }
        else
        {
            MultiFriendPopup.OpenAsync(response).Subscribe(_ =>
            {
                OnResultFinished();
            });
        }
    }
    #endregion

    /// <summary>
    /// Every outcome ends in OnResultFinished: a closed or cancelled popup, a failed request, or a
    /// success message.
    /// </summary>
    private void ShowFriendApplication()
    {
        FriendApplicationPopup.Instance.Prepare(companion);
        FriendApplicationPopup.Instance.Open().Done(delegate ()
            {
                UpdateFriendsRequester.RequestSingleFriend(companion.Id, "apply")
                    .Done(delegate (API.Response res)
                    {
                        string t = String.Format("{0}にフレンド申請を行いました", companion.Name);
                        Popup.Instance.Message(t).Done(delegate ()
                            {
                                OnResultFinished();
                            });
                    })
                    .Fail(delegate (API.Response res)
                    {
                        OnResultFinished();
                    });
            })
            .Fail(delegate ()
            {
                OnResultFinished();
            });
    }

    public void OnPress(Boolean pressed)
    {
        // Acts only on press-down, and only while a step has set touchDelegate.
        if (!pressed) { return; }
        if (touchDelegate == null) { return; }

        touchDelegate();
    }

    #region クエストスコア処理
    private IEnumerator ShowQuestScoreCoroutine()
    {
        var eventId = response.Score.EventId;
        // A positive event id ties the score to an event, whose ranking point is applied before
        // the popup.
        if (eventId > 0)
        {
            EventContext = SingletonMonoBehaviour<UserService>.Instance.GetEventById(eventId);
            if (EventContext != null)
            {
                EventContext.UpdateUserStatus(response.Score.RankingPoint);
            }
        }
        // The stage comes from the quest id passed in the parameters.
        var quest = SingletonMonoBehaviour<UserService>.Instance.QuestMap[questId];
        var stage = SingletonMonoBehaviour<UserService>.Instance.StageMap[quest.StageId];
        yield return QuestScorePopup.ShowPopupCoroutine(stage, response.Score);
    }
    #endregion

    #region イベントクエストなら表示（イベントポイント表示を追加）
    /// <summary>
    /// イベントポイント獲得の表示
    /// </summary>
    private IEnumerator ShowEventQuestResultCoroutine()
    {
        yield return ShowEventQuestResultCore();
    }

    /// <summary>
    /// イベント更新
    /// </summary>
    private IEnumerator ShowEventQuestResultCore()
    {
        var eventPointResult = response.EventPointResult;
        var eventContext = SingletonMonoBehaviour<UserService>.Instance.GetEventById(eventPointResult.EventId);
        // Without a matching event the coroutine ends and no popup is shown.
        if (eventContext == null)
        {
            yield break;
        }
        EventContext = eventContext;

        EventContext.UpdateUserStatus(response.EventPointResult.RankingPoint);

        yield return EventQuestResultPopup.WaitForPopupClose(EventContext, eventPointResult);
    }
    #endregion

    #region デリバリーイベントクエストの終了
    /// <summary>
    /// 配送クエストのイベントメダルの獲得を表示
    /// </summary>
    private IEnumerator ShowDeliveryEventQuestResultCoroutine()
    {
        yield return ShowDeliveryEventQuestResultCore();
    }

    /// <summary>
    /// デリバリーイベント更新
    /// </summary>
    private IEnumerator ShowDeliveryEventQuestResultCore()
    {
        var deliveryEventPointResult = response.DeliveryEventPointResult;
        // Without a matching event the coroutine ends and no popup is shown.
        var eventContext = SingletonMonoBehaviour<UserService>.Instance.GetEventById(deliveryEventPointResult.EventId);
        if (eventContext == null)
        {
            yield break;
        }
        EventContext = eventContext;

        yield return DeliveryEventQuestResultPopup.WaitForPopupClose(EventContext, deliveryEventPointResult);
    }
    #endregion

    private void ShowButtons()
    {
        GameObject button = transform.Find("QuestResult/Button").gameObject;
        // The buttons slide vertically from -800 to -512.
        Page.Part buttonPart = Page.Part.MoveVertical(button, -800f, -512f);
        AddPart(buttonPart, true);

        var againButton = button.transform.Find("AgainButton").GetComponent<UIButton>();
        var endButton = button.transform.Find("EndButton").GetComponent<UIButton>();

        againButton.SetOnClick(OnAgainClick);
        endButton.SetOnClick(OnTeardownClick);

        // Retry is unavailable on a first clear or in multiplayer.
        if (isFirstClear || gameType == Battle.GameType.Multi)
        {
            againButton.SetEnabled(false);
        }

        button.SetActive(true);
        SlideIn(buttonPart);
    }

    /// <summary>
    /// Retries the quest. It applies the updates, slides out, clears the stack and opens the friend
    /// select for the quest being challenged. It uses response.AreaId rather than AreaId, so the
    /// played area decides between the limited-quest and the normal friend select.
    /// </summary>
    public void OnAgainClick()
    {
        // TOPでレスポンスの結果を反映
        SingletonMonoBehaviour<UserService>.Instance.UpdateFromResponse(response.Updates);

        TouchDisable();
        SlideOutAll().Done(delegate ()
        {
            Disable();
            manager.EnableAllButtons();
            Page.stack.Clear();

            var areaId = response.AreaId;
            var area = SingletonMonoBehaviour<UserService>.Instance.AreaMap[areaId];
            if (area.IsLimitedQuest)
            {
                LimitedQuestFriendSelectPage.Show(SingletonMonoBehaviour<UserService>.Instance.ChallengingQuest.questId);
            }
            else
            {
                FriendSelectPage.Show(SingletonMonoBehaviour<UserService>.Instance.ChallengingQuest.questId);
            }
        });
    }

    public void OnTeardownClick()
    {
        Teardown();
    }
}
