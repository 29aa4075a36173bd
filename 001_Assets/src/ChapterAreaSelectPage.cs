/*
 * Drives the main-story chapter and area selection screen. It shows the area buttons of one
 * chapter node under AreaAnchor/Tween, fades and slides chapter nodes in and out, and runs a
 * five-slot footer dial that cycles through the enabled main-story chapters by flick, drag or
 * arrow button. Prepare loads assets, caches transforms, and builds the area buttons and the dial.
 * It then slides and fades the page in before playing at most one of the new-chapter or new-area
 * reveals passed to the five-argument overload. Steps are chained through Promises.Deferred
 * objects held in fadeDeferred and moveChapterDeferred, which iTween completion callbacks resolve.
 * chapterId, currentChapterIndex and selectChapterId must stay in step, with index equal to id
 * minus one.
 */
using API;
using static Battle;
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using UniRx;

public class ChapterAreaSelectPage : Page
{
    //===============================================
    // データ
    //===============================================
    Battle.GameType gameType;
    /// <summary>
    /// Non-zero values request a reveal animation once the page has faded in; both are cleared to 0
    /// afterwards, so a later Prepare without arguments plays no reveal.
    /// </summary>
    int nextChapterId = 0;
    int nextAreaId = 0;
    /// <summary>
    /// When true, a confirm popup offering the archived story page follows the new-chapter
    /// animation; it is reset after showing once.
    /// </summary>
    bool willShowSubstoryPopup;
    /// <summary>
    /// Only 1 or 2 selects a join message and story after the new-area animation; other values show
    /// nothing, and it is reset to 0 after use.
    /// </summary>
    int choiceOfLizaGajeruState;

    //===============================================
    // 章切り替え関連
    //===============================================
    public int chapterId = 0;         // 内部的に利用するだけ。0-started Index
    public int focusAreaId = 0;       // フォーカスする予定のareaId
    /// <summary>
    /// Non-zero overrides the focus area's chapter in Prepare; PrepareAreaSelectItems overwrites it
    /// with each chapter it builds, and MoveChapter compares it with the focus area's chapter to
    /// decide Haru's visibility.
    /// </summary>
    private int selectChapterId = 0;  // 画面遷移やレイドイベント戦闘時にプレビューする章ID（universal-id base）
    /// <summary>
    /// Dial geometry: slots sit on a circle of this radius and are spaced as if 14 fit around it,
    /// though only 5 (slots -2 to 2) are created.
    /// </summary>
    private static readonly int CIRCLE_RADIUS = 1045;
    private static readonly int CIRCLE_ITEM_SIZE = 14;
    private static readonly int VISIBLE_CIRCLE_ITEM_SIZE = 5;
    private static readonly float TOP_ORIGIN_RADIAN_OFFSET = 90f;
    /// <summary>
    /// MoveChapter places the shown chapter node at startPosition and tweens it in local space to
    /// endPosition over time seconds with easeType.
    /// </summary>
    public Vector3 startPosition = new Vector3(1140, 1150, 0);
    public Vector3 endPosition = new Vector3(0f, 0f, 0f);
    public float time = 0.45f;
    public iTween.EaseType easeType = iTween.EaseType.easeOutBack;

    /// <summary>
    /// Only the latest fade and chapter move are tracked; each FadeIn, FadeOut or MoveChapter call
    /// replaces its deferred.
    /// </summary>
    Promises.Deferred fadeDeferred;
    Promises.Deferred moveChapterDeferred;
    int fadeOverlayId;

    Transform areaTransform;
    Transform subFooterTransform;
    Transform panelTransform;
    Transform circleTransform;
    UIWidget areaWidget;
    UIWidget backButtonWidget;
    GameObject areaTweenObject;
    GameObject newAreaButtonObject;
    public QuestHaruAnimation haruAnimation;

    /// <summary>
    /// Zero-based dial position of the shown chapter; slot labels and the flick target are computed
    /// from it.
    /// </summary>
    int currentChapterIndex = 0;
    bool isCirclePrepared = false;
    /// <summary>
    /// Filled once by CreateCircleItem with each slot's resting local pose, so SetCircleTopItems
    /// can restore slots while the circle as a whole is rotated.
    /// </summary>
    Dictionary<int, Vector3> circleIndexPositionMap;     // { -2 : (x1, y1, z1), ..., 2 : (x4, y4, z5) }
    Dictionary<int, Quaternion> circleIndexRotationMap;  // { -2 : (x1, y1, z1), ..., 2 : (x4, y4, z5) }

    [Button("Preview", "章出現アニメーションの再生")]
    public int PreviewButton;

    [Button("PreviewChangeChapter", "章切り替えアニメーションの再生")]
    public int PreviewChangeChapterButton;

    //===============================================
    // ページの出し入れ
    //===============================================
    public void Prepare(Battle.GameType gameType, int nextChapterId, int nextAreaId, bool willShowSubstoryPopup, int choiceOfLizaGajeruState)
    {
        this.gameType = gameType;
        this.nextChapterId = nextChapterId;
        this.nextAreaId = nextAreaId;
        this.willShowSubstoryPopup = willShowSubstoryPopup;
        this.choiceOfLizaGajeruState = choiceOfLizaGajeruState;
        Prepare();
    }

    /// <summary>
    /// 指定された章を表示する
    /// </summary>
    public void Prepare(int focusChapterId)
    {
        // Prepare reads this to show the given chapter instead of the focus area's chapter.
        selectChapterId = focusChapterId;
        Prepare();
    }

    public override void Prepare()
    {
        // Paired with RestituteEnergy once the entry sequence has started its reveal.
        PerformanceService.Instance.WasteEnergy(this);

        this.UseQuestBackground(false);
        this.UseBGM(PageBgm.MyPage);
        this.UseQuestSubHeader(ChapterType.MainStory);
        this.HideSubFooter();

        // The player's main story area is the focus; the chapter shown is selectChapterId when
        // set, otherwise that area's chapter.
        focusAreaId = SingletonMonoBehaviour<UserService>.Instance.Player.MainStoryAreaId;
        Area focusArea = SingletonMonoBehaviour<UserService>.Instance.AreaMap[focusAreaId];
        chapterId = (selectChapterId != 0) ? selectChapterId : focusArea.Master.ChapterId;

        this.PrepareAssetBundle().Done(() =>
        {
            // Order matters: PrepareCache supplies the panel, circle and Haru references used by
            // the later steps, and PrepareAreaSelectItems sets areaWidget, which the fades read.
            PrepareCache();
            haruAnimation.Prepare(this);
            haruAnimation.Hide();
            AreaSelectItem.HaruAnimation = haruAnimation;

            PreparePart();
            PrepareAreaSelectItems(chapterId);
            PrepareChapterSelect();

            Prepared();
            Enable();

            // Teardown deactivates both objects, so they are re-enabled on every prepare.
            areaTweenObject.SetActive(true);
            newAreaButtonObject.SetActive(true);

            // The new area's button stays hidden during the slide and fade so that
            // PlayNewAreaAnimation can reveal it.
            if (nextAreaId != 0)
            {
                AreaSelectItem nextAreaSelectItem = FindAreaSelectItem(nextAreaId);
                nextAreaSelectItem.gameObject.SetActive(false);
            }

            SlideInAll().Done(() =>
            {
                FadeIn().Done(() =>
                {
                    // At most one reveal runs, and a new chapter takes precedence; otherwise Haru
                    // is shown only when the displayed chapter, stored in selectChapterId by
                    // PrepareAreaSelectItems, is the focus area's chapter.
                    if (nextChapterId != 0)
                    {
                        PlayNewChapterAnimation(nextChapterId).Done(() =>
                        {
                            haruAnimation.Show(focusAreaId);
                            if (willShowSubstoryPopup)
                            {
                                string message = "ちょこのサブストーリー「在りし日の故郷」が解放されました。いますぐ見に行きますか？\nストーリー一覧から見る事もできます";
                                Popup.Instance.Confirm(message).Done(() =>
                                {
                                    // The current page is stacked before it is torn down and the
                                    // archived story page opens.
                                    stack.Push(current);
                                    current.Teardown();
                                    ArchivedStoryPage.Show();
                                });
                                willShowSubstoryPopup = false;
                            }
                        });
                    }
                    else if (nextAreaId != 0)
                    {
                        AreaSelectItem nextAreaSelectItem = FindAreaSelectItem(nextAreaId);
                        nextAreaSelectItem.gameObject.SetActive(true);
                        haruAnimation.Show(focusAreaId);
                        // Haru is placed at the preceding area's position (area id minus one)
                        // before the new area animates, if that item is found.
                        AreaSelectItem previousAreaSelectItem = FindAreaSelectItem(nextAreaId - 1);
                        if (previousAreaSelectItem != null)
                        {
                            haruAnimation.transform.localPosition = previousAreaSelectItem.HaruPosition;
                        }
                        PlayNewAreaAnimation(nextAreaId).Done(() =>
                        {
                            // The message popup is followed by playing the story chosen by the
                            // state.
                            if (choiceOfLizaGajeruState == 1 || choiceOfLizaGajeruState == 2)
                            {
                                string characterName = (choiceOfLizaGajeruState == 1) ? "リーザ" : "ガジェル";
                                int storyId;
                                storyId = (choiceOfLizaGajeruState == 1) ? 20133 : 20132;
                                string message = string.Format("{0}が仲間になりました。", characterName);
                                Popup.Instance.Message(message).Done(() =>
                                {
                                    this.PlayStory(storyId);
                                });
                                choiceOfLizaGajeruState = 0;
                            }
                        });
                    }
                    else if (focusArea.Master.ChapterId == selectChapterId)
                    {
                        haruAnimation.Show(focusAreaId);
                    }

                    // Reached synchronously right after the chosen reveal has been started, not
                    // after it finishes.
                    nextChapterId = 0;
                    nextAreaId = 0;

                    //エリア出現演出が終わってからチュートリアルガイドを表示
                    ShowTutorialGuide();

                    PerformanceService.Instance.RestituteEnergy(this);
                });
            });
        });
    }

    protected override void PrepareAssetBundleCore()
    {
        // Registers assets to fetch before showing: the dial footer sprite sheet and every enabled
        // main-story chapter's background.
        ResourceService.Instance.WillFetch("sprites/quest/areaselect/areaselectfooter");

        foreach (var chapter in MainStoryChapters)
        {
            ResourceService.Instance.WillFetch(AssetPath.GetChapterBackground(chapter.Id));
        }
    }

    public AreaSelectItem FindAreaSelectItem(int areaId)
    {
        // Items are named by DisplayOrder under Chapter{chapterId}/Areas, so this searches the
        // chapter currently set in chapterId, not necessarily the area's own chapter.
        Area area = SingletonMonoBehaviour<UserService>.Instance.AreaMap[areaId];
        int displayOrder = area.Master.DisplayOrder;
        var path = $"AreaAnchor/Tween/Chapter{chapterId}/Areas/{displayOrder}";
        AreaSelectItem item = this.transform.Find(path).GetComponent<AreaSelectItem>();
        return item;
    }

    public override void Teardown()
    {
        // Haru and the area nodes are hidden at once; the fade-out is started without waiting, and
        // only the slide-out gates resetting the dial and disabling the page.
        haruAnimation.Hide();
        areaTweenObject.SetActive(false);
        newAreaButtonObject.SetActive(false);

        FadeOut();
        SlideOutAll().Done(() =>
        {
            TeardownChapterSelect();
            Disable();
        });
    }

    //===============================================
    // 新章出現演出
    //===============================================
    public void Preview()
    {
        //NOTE: areaIdではなくchapterIdを指定
        int previewAreaId = 2;
        // Fixed ids used only for this preview; it returns early with an error log when that
        // chapter has no areas.
        focusAreaId = 7;
        var nextAreaList = FindAreasByChapterId(previewAreaId);
        if (nextAreaList.Count == 0)
        {
            Debug.LogError("新章のデータが存在しないためプレビューできません");
            return;
        }

        PlayNewChapterAnimation(previewAreaId);
    }

    //===============================================
    // 章切り替えアニメーション
    //===============================================
    public void PreviewChangeChapter()
    {
        // Replays the chapter move for currentChapterIndex between a fade-out and a fade-in.
        FadeOut().Done(() =>
        {
            MoveChapter(currentChapterIndex).Done(() =>
            {
                FadeIn();
            });
        });
    }

    public Promises.Deferred PlayNewChapterAnimation(int nextChapterId)
    {
        var deferred = new Promises.Deferred();
        // Example: nextChapterId 3 gives dial index 2.
        int chapterIndex = nextChapterId - 1;
        int nextChapterIndex = nextChapterId - 1;
        int previousChapterIndex = chapterIndex - 1;

        // Building the buttons first also sets selectChapterId, so MoveChapter shows Haru only if
        // this is the focus chapter; the group is then made opaque because the build leaves it
        // transparent.
        PrepareAreaSelectItems(nextChapterId);

        areaWidget.alpha = 1f;

        // The first area by display order gives Haru's position after the move.
        int displayOrder = 1;
        var path = $"AreaAnchor/Tween/Chapter{nextChapterId}/Areas/{displayOrder}";
        var nextChapterFirestAreaSelectItem = transform.Find(path).GetComponent<AreaSelectItem>();

        // After 0.3 s the dial turns one step right to the new index, the areas fade out, the
        // chapter node slides in, Haru is placed, and the fade-in resolves the returned deferred.
        Observable.Timer(TimeSpan.FromSeconds(0.3)).Subscribe(_ =>
        {
            currentChapterIndex = nextChapterIndex;

            RotateCircle(FlickComponent.Direction.Right);

            FadeOut().Done(() =>
            {
                MoveChapter(currentChapterIndex).Done(() =>
                {
                    haruAnimation.transform.localPosition = nextChapterFirestAreaSelectItem.HaruPosition;
                    FadeIn().Done(() =>
                    {
                        deferred.Resolve();
                    });
                });
            });
        });

        return deferred;
    }

    public Promises.Deferred PlayNewAreaAnimation(int nextAreaId)
    {
        var deferred = new Promises.Deferred();
        Area nextArea = SingletonMonoBehaviour<UserService>.Instance.AreaMap[nextAreaId];
        int displayOrder = nextArea.Master.DisplayOrder;
        // Searches the chapter currently set in chapterId, so the area must belong to it; the item
        // is re-prepared with the area before its own animation resolves the deferred.
        var path = $"AreaAnchor/Tween/Chapter{chapterId}/Areas/{displayOrder}";
        var nextAreaSelectItem = transform.Find(path).GetComponent<AreaSelectItem>();
        nextAreaSelectItem.Prepare(nextArea);
        nextAreaSelectItem.ExecuteAnimation().Done(() =>
        {
            deferred.Resolve();
        });
        return deferred;
    }

    void PrepareCache()
    {
        backButtonWidget = Page.BackButton.transform.parent.GetComponent<UIWidget>();
        panelTransform = transform.Find("ChapterSelect/Footer/Panel");
        circleTransform = panelTransform.Find("Circle");
        areaTweenObject = transform.Find("AreaAnchor/Tween").gameObject;
        newAreaButtonObject = transform.Find("NewAreaButtonAnchor").gameObject;
        // Replaces any Haru assigned in the inspector with the one found in the hierarchy.
        haruAnimation = transform.Find("AreaAnchor/Tween/NpcPanel/QuestHaru").GetComponent<QuestHaruAnimation>();
    }

    void PreparePart()
    {
        // Footer and arrows are registered with the same offsets, converted from this page's local
        // space to world space, so both slide together.
        Transform footerTransform = transform.Find("ChapterSelect/Footer");
        AddPart(
            footerTransform.gameObject,
            transform.TransformPoint(new Vector3(0f, -800f, 0f)),
            transform.TransformPoint(new Vector3(0f, -400f, 0f))
        );

        Transform arrowTransform = transform.Find("ChapterSelect/Arrow");
        AddPart(
            arrowTransform.gameObject,
            transform.TransformPoint(new Vector3(0f, -800f, 0f)),
            transform.TransformPoint(new Vector3(0f, -400f, 0f))
        );
    }

    void PrepareAreaSelectItems(int chapterId)
    {
        // The Chapter{chapterId} node and its Areas child must exist.
        var path = $"AreaAnchor/Tween/Chapter{chapterId}";
        Transform chapterTransform = transform.Find(path);
        Transform areasTransform = chapterTransform.Find("Areas");
        areaWidget = areasTransform.GetComponent<UIWidget>();
        // Every slot is hidden and the group made transparent; only slots named after a
        // DisplayOrder of this chapter's areas are reactivated, so unused slots stay hidden and
        // areas without a slot are skipped.
        areaWidget.alpha = 0f;
        for (int i = 0; i < areasTransform.childCount; i++)
        {
            GameObject areaObject = areasTransform.GetChild(i).gameObject;
            areaObject.SetActive(false);
        }

        List<Area> areaList = FindAreasByChapterId(chapterId);
        foreach (Area area in areaList)
        {
            Transform areaTransform = areasTransform.Find(area.Master.DisplayOrder.ToString());
            if (areaTransform != null)
            {
                AreaSelectItem areaSelectItem = areaTransform.GetComponent<AreaSelectItem>();
                areaSelectItem.Prepare(area);

                GameObject areaObject = areaSelectItem.gameObject;
                areaObject.SetActive(true);

                UIButton button = areaSelectItem.button;
                // NGUI resolves OnAreaClick by name and binds its single parameter to the slot
                // object; clearing first keeps repeated builds from stacking handlers.
                EventDelegate eventDelegate = new EventDelegate(this, "OnAreaClick");
                EventDelegate.Parameter parameter = eventDelegate.parameters[0];
                parameter.obj = areaObject;
                button.onClick.Clear();
                button.onClick.Add(eventDelegate);
                button.gameObject.GetComponent<SoundEffectComponent>().AddMissingEvent();
            }
        }

        // MoveChapter reads this for Haru's visibility, and areaWidget now points at this
        // chapter's group for the fades.
        this.selectChapterId = chapterId;
    }

    List<Area> FindAreasByChapterId(int chapterId)
    {
        // Order follows the map's enumeration; callers look items up by DisplayOrder, so order
        // does not matter.
        return SingletonMonoBehaviour<UserService>.Instance.AreaMap.Values
            .Where(area => area.Master.ChapterId == chapterId)
            .ToList();
    }

    Promises.Promise FadeIn()
    {
        // Because each call replaces fadeDeferred, OnFadeComplete resolves only the latest fade's
        // promise.
        fadeDeferred = new Promises.Deferred();
        FadeCore(0f, 1f);

        return fadeDeferred;
    }

    Promises.Promise FadeOut()
    {
        fadeDeferred = new Promises.Deferred();
        FadeCore(1f, 0f);

        return fadeDeferred;
    }

    void FadeCore(float from, float to)
    {
        // A ref-counted invisible overlay is shown for the 0.2 s tween and hidden in
        // OnFadeComplete; iTween calls OnFadeUpdate and OnFadeComplete on this object by name.
        fadeOverlayId = InvisibleOverlay.Instance.ShowRefCount();
        iTween.ValueTo(base.gameObject, iTween.Hash(
            "from", from,
            "to", to,
            "time", 0.2f,
            "easetype", iTween.EaseType.easeOutSine,
            "delay", 0f,
            "onupdate", "OnFadeUpdate",
            "oncomplete", "OnFadeComplete"
        ));
    }

    void OnFadeUpdate(float value)
    {
        // The area group and Haru's sprite fade together with the same alpha.
        areaWidget.alpha = value;

        var color = new Color(1f, 1f, 1f, value);
        haruAnimation.GetComponentInChildren<SpriteRenderer>().color = color;
    }

    void OnFadeComplete()
    {
        // Null only before the first fade; hiding the overlay pairs with the show in FadeCore.
        if (fadeDeferred != null)
        {
            InvisibleOverlay.Instance.HideRefCount();
            fadeOverlayId = 0;
            fadeDeferred.Resolve();
        }
    }

    public void OnAreaClick(GameObject areaObject)
    {
        AreaSelectItem areaSelect = areaObject.GetComponent<AreaSelectItem>();
        // Opens the area page for the clicked slot's area with the game type given to Prepare.
        Page.manager.CreateAreaPage(gameType, areaSelect.area.Id);
    }

    public void OnLatestAreaClick()
    {
        Page.manager.CreateAreaPage(gameType, SingletonMonoBehaviour<UserService>.Instance.LatestArea.Id);
    }

    /// <summary>
    /// Type 1 and not disabled; re-queried on every access, so the count and the dial follow the
    /// current chapter map.
    /// </summary>
    List<Chapter> MainStoryChapters => SingletonMonoBehaviour<UserService>.Instance.ChapterMap.Values
                               .Where(chapter => chapter.Master.Type == 1)
                               .Where(chapter => !chapter.Master.Disabled)
                               .ToList();

    int ChapterCount => MainStoryChapters.Count;

    /// <summary>
    /// With one chapter the dial shows only its centre slot, the arrows are hidden, and the flick,
    /// drag and release handlers return early.
    /// </summary>
    bool IsDialEnabled => MainStoryChapters.Count > 1;

    /// <summary>
    /// 360 / 14 gives about 25.71 degrees between neighbouring slots.
    /// </summary>
    float BetweenItemAngle => 360f / CIRCLE_ITEM_SIZE;

    /// <summary>
    /// 各アイテムの位置座標と回転Z座標の固定値を計算して独自にパックしておく
    /// </summary>
    public void PrepareChapterSelect()
    {
        // Slot objects and flick handlers are created only once per page instance; later prepares
        // only relabel the slots.
        if (!isCirclePrepared)
        {
            SetUpCircle();
            isCirclePrepared = true;
        }

        // Chapter ids are taken as consecutive from 1: chapter 3 maps to dial index 2.
        currentChapterIndex = chapterId - 1;
        SetCircleTopItems();
        ShowChapter(chapterId);

        // 常設パーツを章の数に応じて調整
        var arrowTransform = transform.Find("ChapterSelect/Arrow");
        arrowTransform.Find("ArrowR").gameObject.SetActive(IsDialEnabled);
        arrowTransform.Find("ArrowL").gameObject.SetActive(IsDialEnabled);
        // Slots -2 to 2 match the names given in CreateCircleItem.
        for (int i = -2; i <= 2; i++)
        {
            var itemObj = circleTransform.Find(i.ToString()).gameObject;
            bool flagOfPartActivity = (IsDialEnabled || i == 0) ? true : false;
            itemObj.SetActive(flagOfPartActivity);
        }
    }

    public void TeardownChapterSelect()
    {
        // Clears any leftover rotation and relabels the slots, so the next prepare starts from an
        // upright dial.
        this.circleTransform.localEulerAngles = Vector3.zero;
        SetCircleTopItems();
    }

    //===============================================
    // サークルと操作
    //===============================================
    void SetUpCircle()
    {
        // The maps must exist before CreateCircleItem fills them, and SetCircleTopItems reads
        // them.
        circleIndexPositionMap = new Dictionary<int, Vector3>();
        circleIndexRotationMap = new Dictionary<int, Quaternion>();
        CreateCircleItem();
        CreateFlickEvent();
        SetCircleTopItems();
    }

    void CreateCircleItem()
    {
        // Integer division makes -5 / 2 equal -2, so the loop creates slots -2 to 2.
        int startPivotIndex = -VISIBLE_CIRCLE_ITEM_SIZE / 2;
        int endPivotIndex = VISIBLE_CIRCLE_ITEM_SIZE + startPivotIndex;
        var prefab = Resources.Load<GameObject>("MyPage/Prefabs/ChapterSelectItem");
        for (int i = startPivotIndex; i < endPivotIndex; i++)
        {
            var item = NGUITools.AddChild(circleTransform.gameObject, prefab);
            item.name = i.ToString();

            // Negated so positive slots sit clockwise: slot 1 is at -25.71 degrees, which
            // ComputePosition places at about (453, 942).
            float rotationAngleZ = BetweenItemAngle * i * -1;
            Vector3 position = ComputePosition(rotationAngleZ);
            Quaternion rotation = Quaternion.Euler(0, 0, rotationAngleZ);
            circleIndexPositionMap.Add(i, position);
            circleIndexRotationMap.Add(i, rotation);
        }
    }

    void CreateFlickEvent()
    {
        var panelFlickComponent = panelTransform.GetComponent<FlickComponent>();

        var panelObjects = new List<GameObject>();
        panelObjects.Add(panelTransform.gameObject);
        var arrowTransform = transform.Find("ChapterSelect/Arrow");
        var rightArrowTransform = arrowTransform.Find("ArrowR");
        var rightButton = rightArrowTransform.GetComponent<UIButton>();
        var leftArrowTransform = arrowTransform.Find("ArrowL");
        var leftButton = leftArrowTransform.GetComponent<UIButton>();

        // Input is switched off from the start of a chapter change until its fade-in completes, so
        // changes cannot overlap.
        var toggleEnableRotateCircle = new Action<bool>(isEnabled =>
        {
            panelFlickComponent.enabled = isEnabled;
            rightButton.enabled = isEnabled;
            leftButton.enabled = isEnabled;
        });

        panelFlickComponent.Prepare(panelObjects, GameObject.Find("UI Root/Camera").GetComponent<Camera>());
        panelFlickComponent.threshold = 0.1f;
        panelFlickComponent.onFlick = direction =>
        {
            if (!IsDialEnabled)
            {
                return;
            }

            // すでにアニメーションが動いている。処理しない
            if (circleTransform.GetComponent<iTween>())
            {
                return;
            }

            toggleEnableRotateCircle(false);

            // A Right flick selects the next index and any other direction the previous one,
            // wrapping at the ends; chapterId becomes index plus one.
            currentChapterIndex = FindAreaIndexBy(direction);
            chapterId = currentChapterIndex + 1;

            RotateCircle(direction);

            FadeOut().Done(() =>
            {
                // The buttons must be built before MoveChapter, because that sets selectChapterId,
                // which MoveChapter uses to show or hide Haru.
                PrepareAreaSelectItems(chapterId);

                MoveChapter(currentChapterIndex).Done(() =>
                {
                    FadeIn().Done(() =>
                    {
                        toggleEnableRotateCircle(true);
                        this.UseQuestBackground(chapterId);
                    });
                });
            });
            // The sound plays at once, not after the transition.
            SoundEffect.PlaySE(AudioService.Instance, SoundEffect.Key.SwipeNormal);
        };

        // 回転
        Vector3 fromDirection = Vector3.zero;
        panelFlickComponent.onUpdate += () =>
        {
            if (!IsDialEnabled)
            {
                return;
            }

            if (panelFlickComponent.IsPressed)
            {
                // Vector from the dial centre to the finger in world space.
                Vector3 newDirection = panelFlickComponent.GetTouchPoint() - circleTransform.position;
                if (panelFlickComponent.IsTouchChanged)
                {
                    // 継続したフレームであればイージングアニメーションを終了する
                    iTween.Stop(circleTransform.gameObject);
                    // The grab direction is stored in the dial's unrotated frame, so the later
                    // frames can rotate it onto the finger while keeping the grab offset.
                    fromDirection = Quaternion.Inverse(circleTransform.rotation) * newDirection;
                }
                else
                {
                    // FromToRotation gives the full rotation from the stored grab direction to the
                    // finger, so the dial follows the finger's angle around its centre.
                    circleTransform.rotation = Quaternion.FromToRotation(fromDirection, newDirection);
                }
            }
        };
        panelFlickComponent.onRelease = flickHappens =>
        {
            if (!IsDialEnabled)
            {
                return;
            }

            // A drag without a flick eases the dial back upright; a flick is handled by onFlick.
            if (!flickHappens)
            {
                RotateCircleToZero();
            }
        };

        // 左右ボタン
        var rightEventDelegate = new EventDelegate(() => panelFlickComponent.onFlick.Invoke(FlickComponent.Direction.Left));
        // The right arrow sends a Left flick, selecting the previous index, and the left arrow
        // sends a Right flick, selecting the next; both pass the same guards as a real flick.
        rightButton.onClick.Clear();
        rightButton.onClick.Add(rightEventDelegate);
        rightButton.gameObject.GetComponent<SoundEffectComponent>().AddMissingEvent();

        var leftEventDelegate = new EventDelegate(() => panelFlickComponent.onFlick.Invoke(FlickComponent.Direction.Right));
        leftButton.onClick.Clear();
        leftButton.onClick.Add(leftEventDelegate);
        leftButton.gameObject.GetComponent<SoundEffectComponent>().AddMissingEvent();
    }

    Vector3 ComputePosition(float angleOnCircle)
    {
        // Adding 90 degrees makes angle 0 point straight up, so ComputePosition(0) gives about (0,
        // 1045, 0).
        float fromTopOriginRadian = (angleOnCircle + TOP_ORIGIN_RADIAN_OFFSET) * Mathf.Deg2Rad;
        float x = CIRCLE_RADIUS * Mathf.Cos(fromTopOriginRadian);
        float y = CIRCLE_RADIUS * Mathf.Sin(fromTopOriginRadian);
        var position = new Vector3(x, y, 0);
        return position;
    }

    int FindAreaIndexBy(FlickComponent.Direction direction)
    {
        var current = currentChapterIndex;

        switch (direction)
        {
            case FlickComponent.Direction.Right:
                return NextIndexOf(current);
            default:
                return PrevIndexOf(current);
        }
    }

    int PrevIndexOf(int current)
    {
        // Wraps: with 4 chapters, index 0 goes to 3.
        int ArrayMaxIndex = ChapterCount - 1;
        if (current == 0)
        {
            return ArrayMaxIndex;
        }
        else
        {
            return current - 1;
        }
    }

    int NextIndexOf(int current)
    {
        // Wraps: with 4 chapters, index 3 goes to 0; with one chapter both neighbours of 0 are 0.
        int ArrayMaxIndex = ChapterCount - 1;
        if (current == ArrayMaxIndex)
        {
            return 0;
        }
        else
        {
            return current + 1;
        }
    }

    /// <summary>
    /// 新しいアイテムを上部に持っていく
    /// 1の倍数で回転させる
    /// </summary>
    void RotateCircle(FlickComponent.Direction direction)
    {
        // Callers set currentChapterIndex first, so this relabels the slots around the new
        // chapter. Turning one step the other way puts the old chapter back on top before easing
        // to zero. For Right, the old chapter is now slot -1 at +25.71 degrees, and turning by
        // -25.71 brings it to the top.
        SetCircleTopItems();

        switch (direction)
        {
            case FlickComponent.Direction.Right:
                circleTransform.Rotate(0, 0, -BetweenItemAngle);
                break;
            default:
                circleTransform.Rotate(0, 0, +BetweenItemAngle);
                break;
        }

        RotateCircleToZero();
    }

    void RotateCircleToZero()
    {
        RotateTo(0f);
    }

    void RotateTo(float rotateZ)
    {
        // The iTween component added here is what onFlick checks to ignore input while the dial
        // still turns.
        iTween.RotateTo(circleTransform.gameObject, iTween.Hash(
            "z", rotateZ,
            "easetype", iTween.EaseType.easeOutExpo,
            "time", 0.5f
        ));
    }

    // NOTE: latestArea とは無関係な算術的に指定した章を表示する
    Promises.Deferred MoveChapter(int chapterIndex)
    {
        // Index 2 shows chapter 3; only that chapter node stays active.
        int nextChapterId = chapterIndex + 1;
        ShowChapter(nextChapterId);     // Keep this to show the next area on 0.2sec later

        Area latestArea = SingletonMonoBehaviour<UserService>.Instance.AreaMap[focusAreaId];
        // Haru is shown only when selectChapterId equals the focus area's chapter, so callers set
        // it through PrepareAreaSelectItems before moving.
        haruAnimation.gameObject.SetActive(selectChapterId == latestArea.Master.ChapterId);
        
        moveChapterDeferred = new Promises.Deferred();
        Transform chapterTransform = ChapterTransformById(nextChapterId);
        // The node jumps to startPosition and tweens locally to endPosition; iTween calls
        // OnMoveChapterComplete on this page, which resolves the returned deferred.
        chapterTransform.localPosition = startPosition;

        iTween.MoveTo(chapterTransform.gameObject, iTween.Hash(
            "position", endPosition,
            "time", time,
            "easetype", easeType.ToString(),
            "oncomplete", "OnMoveChapterComplete",
            "oncompletetarget", base.gameObject,
            "islocal", true
        ));

        return moveChapterDeferred;
    }

    public void OnMoveChapterComplete()
    {
        if (moveChapterDeferred != null)
        {
            moveChapterDeferred.Resolve();
        }
    }

    void ShowChapter(int currentChapterId)
    {
        // AreaSelectPageが登場してから最初の章演出をする場合は、latestChapterId（currentChapterIndex）と
        // areaSelectPage内の章IDが異なるので全て閉じておかないと(画角に章が残る)
        IEnumerable<int> chapterIdList = MainStoryChapters.Select(chapter => chapter.Id);

        // Chapter ids without a Chapter{id} node are skipped.
        foreach (int chapterId in chapterIdList)
        {
            Transform chapterTransform = ChapterTransformById(chapterId);
            if (chapterTransform != null)
            {
                chapterTransform.gameObject.SetActive(chapterId == currentChapterId);
            }
        }
    }

    private Transform ChapterTransformById(int chapterId)
    {
        var path = $"AreaAnchor/Tween/Chapter{chapterId}";
        return this.transform.Find(path);
    }

    void SetCircleTopItems()
    {
        // Each slot returns to its cached resting pose and gets the number and footer sprite of
        // the chapter it now stands for, numbered as index plus one.
        Dictionary<int, int> circleChapterIndexMap = CreateCircleChapterIndexMap();

        foreach (int indexFromCenter in circleChapterIndexMap.Keys)
        {
            int bgIndex = circleChapterIndexMap[indexFromCenter];
            Transform item = circleTransform.Find(indexFromCenter.ToString());
            item.localPosition = circleIndexPositionMap[indexFromCenter];
            item.localRotation = circleIndexRotationMap[indexFromCenter];
            item.Find("No").GetComponent<UILabel>().text = (bgIndex + 1).ToString();
            item.GetComponent<UI2DSprite>().sprite2D = ResourceService.Instance.LoadSprite("Sprites/Quest/AreaSelect/AreaSelectFooter", string.Format("AreaSelectFooter_{0}", bgIndex + 1));
        }
    }

    Dictionary<int, int> CreateCircleChapterIndexMap()
    {
        var circleChapterIndexMap = new Dictionary<int, int>(VISIBLE_CIRCLE_ITEM_SIZE);

        // Example with 4 chapters and current 0: slots -2 to 2 show indexes 2, 3, 0, 1, 2. With 2
        // chapters they alternate 0, 1, 0, 1, 0.
        int current = currentChapterIndex;
        int prev = PrevIndexOf(current);
        int prevPrev = PrevIndexOf(prev);
        int next = NextIndexOf(current);
        int nextNext = NextIndexOf(next);

        circleChapterIndexMap.Add(-2, prevPrev);
        circleChapterIndexMap.Add(-1, prev);
        circleChapterIndexMap.Add(0, current);
        circleChapterIndexMap.Add(1, next);
        circleChapterIndexMap.Add(2, nextNext);

        return circleChapterIndexMap;
    }

    public void ShowTutorialGuide()
    {
        // Outside the tutorial nothing is shown.
        if (!TutorialService.Instance.IsTutorial())
        {
            return;
        }

        // Targets the button of area 1 in the chapter currently set. After the message window
        // comes the tap guide, and each emitted guide is hidden before the tutorial step advances.
        // The subscription ends with this component.
        UIButton areaSelectButton = FindAreaSelectItem(1).GetComponentInChildren<UIButton>();

        TutorialService.Instance.ShowMessageWindow(TutorialMessageId.AreaSelect, MessageWindowPosition.Center)
            .SelectMany(_ => TutorialUtility.ShowTapGuide(areaSelectButton.transform))
            .Subscribe(guide =>
            {
                guide.Hide();
                ProgressTutorialStep();
            })
            .AddTo(this);
    }

    //リーザ救出かガジェルを白眼の塔から救出しなかったを選んだとき仲間化する演出を表示する
    private void PlayStory(int storyId)
    {
        var requester = new Requester();
        var readStoryRequest = new ReadStoryRequest();

        // The loading screen stays up until the story is prepared and the tips assets are fetched.
        LoadingManager.Instance.Show();

        readStoryRequest.StoryId = storyId;

        requester.Add(readStoryRequest).Done(res =>
        {
            // ストーリー再生前のHARU位置調整用
            haruAnimation.Hide();

            var readStoryResponse = (ReadStoryResponse)res;
            StoryService.Instance.Prepare(readStoryResponse.Story);
            ResourceService.Instance.Fetch(LoadingManager.Param.Tips).Done(() =>
            {
                LoadingManager.Instance.Hide();
                StoryService.Instance.Play().Done(() =>
                {
                    // After playback the page's BGM is restored and Haru is shown at the focus
                    // area.
                    this.UseBGM(PageBgm.MyPage);
                    haruAnimation.Show(focusAreaId);
                });
            });
        });
        // The request is sent only on Start, after its completion handler is attached.
        requester.Start();
    }
}
