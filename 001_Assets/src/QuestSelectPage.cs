/*
 * Shows the quest (difficulty) list for one stage and starts the chosen quest. Prepare(gameType,
 * stageId, areaId) looks up the stage and area. It then runs the shared Prepare, which picks the
 * background and music, caches scene references, waits for asset bundles, fills the list and
 * slides the page in. A list click saves the solo/multi switch position. On solo it pushes this
 * page on the page stack, tears it down and opens friend selection. On multi it opens the nested
 * listener's popups. eventResources owns the per-frame unlock-time subscription and multiSetting
 * owns the open listener, and Teardown releases both.
 */
using System;
using UniRx;
using UnityEngine;

public class QuestSelectPage : StageQuestSelectPageBase {
    private Stage stage;
    /// <summary>
    /// Created anew by each Prepare before the asset-bundle callback that adds to it, and disposed
    /// in Teardown, which stops the unlock-time label updates.
    /// </summary>
    private CompositeDisposable eventResources;

    /// <summary>
    /// Non-null only while a listener exists; the listener's Close clears it, so Teardown closes it
    /// only if it is still open.
    /// </summary>
    private MultiSettingListener multiSetting;

    public void Prepare(Battle.GameType gameType, int stageId, int areaId)
    {
        this.gameType = gameType;
        stage = SingletonMonoBehaviour<UserService>.Instance.StageMap[stageId];
        area = SingletonMonoBehaviour<UserService>.Instance.AreaMap[areaId];

        // The switch calls must come after Prepare(), because areaInformation is only assigned by
        // PrepareCache inside it.
        var position = SingletonMonoBehaviour<UserService>.Instance.QuestSwitchPosition(stage);

        Prepare();

        areaInformation.soloMultiSwitch.Prepare();
        areaInformation.soloMultiSwitch.SetPosition(position, true);
    }

    public override void Prepare()
    {
        // Paired with RestituteEnergy(this) once the slide-in finishes.
        SingletonMonoBehaviour<PerformanceService>.Instance.WasteEnergy(this);

        UseSubHeader("難易度選択");

        // There are three cases. An event chapter marked multi gets the multi background and
        // music. Any other event chapter uses that event's own background and music. A normal area
        // gets its quest background and the my-page music.
        if (SingletonMonoBehaviour<UserService>.Instance.IsEventChapter(area.ChapterId)) {
            if (area.Chapter.IsMulti) {
                UseBackground("Quest/MultiBG");
                UseBGM(PageBgm.MultiBgm);
            } else {
                var ctx = SingletonMonoBehaviour<UserService>.Instance.GetEventByChapter(area.ChapterId);
                UseEventBackground(ctx.EventBackgroundName);
                UseBGM(ctx.EventBgmName);
            }
        } else {
            UseQuestBackground(area);
            UseBGM(PageBgm.MyPage);
        }

        // PrepareCache must run first, since PreparePart reads questTweenTransform.
        PrepareCache();
        PreparePart();

        eventResources = new CompositeDisposable();

        // Everything that touches the list or the area panel waits for the asset bundles to finish
        // loading.
        PrepareAssetBundle().Done(() => {
            questTweenTransform.gameObject.SetActive(true);
            // The solo/multi switch is shown only for stages where multi play is selectable.
            areaInformation.soloMultiSwitch.gameObject.SetActive(stage.IsMultiSelectable);

            PrepareAreaInformation(area, stage.IsMultiSelectable);

            PrepareDifficultyList();

            SetUnlockTime();

            Prepared();
            Enable();
            // The grid is laid out again after the items were added, and the scroll view is reset
            // so the new list starts from its reset position.
            difficultyGrid.Reposition();
            difficultyScrollView.ResetPosition();

            SlideInAreaInformation();

            SlideInAll().Done(() => {
                SingletonMonoBehaviour<PerformanceService>.Instance.RestituteEnergy(this);
            });
        });
    }

    public override void Teardown()
    {
        TeardownDifficultyList();
        SlideOutPage();

        if (eventResources != null) {
            eventResources.Dispose();
            eventResources = null;
        }

        if (multiSetting != null) {
            multiSetting.Close();
            multiSetting = null;
        }
    }

    public void PreparePart()
    {
        // 右からのスライド固定
        var part = questTweenTransform.gameObject;
        // The part slides from local x = 50 × 20 = 1000 to x = 0, both at y = -115, converted to
        // world space.
        AddPart(part, base.transform.TransformPoint(50f * 20f, -115f, 0f), base.transform.TransformPoint(0f, -115f, 0f));
    }

    //*************************
    // DifficultyList
    //*************************

    private void PrepareDifficultyList()
    {
        // One prefab instance is added per quest in stage.Master.Quests, in that list's order.
        var prefab = Resources.Load<GameObject>("Quest/Prefabs/QuestListItem");
        var quests = stage.Master.Quests;

        quests.ForEachWithIndex((quest, index) =>
        {
            var questItemGameObject = NGUITools.AddChild(difficultyGrid.gameObject, prefab);

            // コールバック設定
            var item = questItemGameObject.GetComponent<QuestListItem>();

            item.Prepare(stage, quest);
            // The lambda captures this iteration's quest, so each item reports its own quest.
            item.SetOnClick(() => OnListItemClick(quest));
        });
    }

    /// <summary>
    /// The switch position is saved before branching, so the next Prepare for this stage restores
    /// it through QuestSwitchPosition.
    /// </summary>
    private void OnListItemClick(API.QuestMasterDataResponse quest)
    {
        var manager = Page.manager;

        // 位置情報を保存
        SingletonMonoBehaviour<UserService>.Instance.SaveQuestSwitchPosition(stage, areaInformation.soloMultiSwitch.Status);

        if (SwitchGameType == Battle.GameType.Solo) {
            // クエスト実行: フレンド編成ページへ
            // フレンド編成ページへ戻ったときに復帰できるようにスタックへ積む
            Page.stack.Push(this);

            // Teardown runs after the push: it destroys the list items, slides the page out,
            // disposes the label subscription and closes any multi listener.
            Teardown();

            var anchor = new Page.Anchor(0, 0 + 193, 0, 0 - 193);
            var friendSelect = PreparePrefab("Quest/Prefabs", "FriendSelect", manager.L2Object, anchor);
            var page = friendSelect.GetComponent<FriendSelectPage>();

            page.Prepare(quest.Id);
        } else {
            OnMultiListItemClick(quest);
        }
    }

    private void OnMultiListItemClick(API.QuestMasterDataResponse quest)
    {
        // Units are fetched again before the limit checks. The unit check comes first, so at most
        // one alert shows, and no popup opens when either limit is exceeded.
        SingletonMonoBehaviour<UserService>.Instance.FetchAllUnits().Done(() => {
            if (SingletonMonoBehaviour<UserService>.Instance.IsUnitListExceeded) {
                SelectPopup.UnitLimitAlertPopup();
                return;
            }

            if (SingletonMonoBehaviour<UserService>.Instance.IsRegaliaListExceeded) {
                SelectPopup.RegaliaLimitAlertPopup();
                return;
            }

            multiSetting = new MultiSettingListener(this, quest.Id);
            multiSetting.Open();
        });
    }

    private void TeardownDifficultyList()
    {
        // Each item is torn down before its GameObject is destroyed.
        var listItems = difficultyGrid.GetComponentsInChildren<QuestListItem>();

        foreach (var listItem in listItems) {
            listItem.Teardown();
            UnityEngine.Object.Destroy(listItem.gameObject);
        }
    }

    //*************************
    // AreaInformation
    //*************************
    private void SetUnlockTime()
    {
        // Each throttled tick rewrites timeLabel with the player's remaining unlock time.
        UpdateLabelAsObservable()
            .Subscribe(_ => {
                areaInformation.timeLabel.text = SingletonMonoBehaviour<UserService>.Instance.Player.UnlockQuestInformation.GetRemainTime();
            }).AddTo(eventResources);
    }

    /// <summary>
    /// EveryUpdate emits once per frame; ThrottleFirstFrame(60) passes one value and then drops the
    /// next 60 frames, so at 60 fps the label refreshes about once a second.
    /// </summary>
    private IObservable<long> UpdateLabelAsObservable()
    {
        return Observable
            .EveryUpdate()
            .ThrottleFirstFrame(60);
    }

    //*************************
    // Multi Setting
    //*************************

    //-------------------------
    // MultiSetting Listener
    //-------------------------

    public class MultiSettingListener : IMultiSettingPage {
        /// <summary>
        /// The page that owns this listener; Close clears its multiSetting field.
        /// </summary>
        private QuestSelectPage page;

        // ポップアップ
        private MultiSettingPopup simplePopup;
        /// <summary>
        /// The transitions swap the two popups: opening the detail popup closes the simple one
        /// first, and cancelling the detail popup reopens the simple one.
        /// </summary>
        private MultiHostSettingPopup detailPopup;

        public MultiSettingListener(QuestSelectPage page, int questId)
        {
            this.page = page;
            // Host parameter for the quest; OnRoomListPageOpened reads its QuestId.
            this.Parameter = RoomParameter.Host(questId);
        }

        public RoomParameter Parameter { get; private set; }

        public void OnCreateRoom(RoomParameter parameter)
        {
            // The popups close only once the room page has been created, and that page receives
            // the parameter passed in rather than Parameter.
            Page.GoToNextPage<RoomDetailPage>("Quest/Prefabs/Multi", "NewMultiLobbyPanel").Subscribe(page => {
                // ポップアップを閉じる
                Close();

                page.Prepare(parameter);
            });
        }

        public void OnSearchRoom()
        {
            Page.GoToNextPage<RoomListPage>("Quest/Prefabs/Multi", "MultiRoomListPanel").Subscribe(OnRoomListPageOpened);
        }

        // ポップアップ

        private void CloseSimplePopup(bool isImmediate = false)
        {
            SafeClosePopup(ref simplePopup, isImmediate);
        }

        private void CloseDetailPopup(bool isImmediate = false)
        {
            SafeClosePopup(ref detailPopup, isImmediate);
        }

        /// <summary>
        /// Takes the field by ref so the caller's field becomes null. A null field does nothing, so
        /// closing twice is harmless.
        /// </summary>
        private static void SafeClosePopup<T>(ref T popup, bool isImmediate = false) where T : PopupComponent
        {
            if (popup != null) {
                if (isImmediate) {
                    popup.CloseImmediate();
                } else {
                    popup.Close();
                }

                popup = null;
            }
        }

        public void Open()
        {
            simplePopup = MultiSettingPopup.Open(this);
        }

        /// <summary>
        /// Either popup may already be null.
        /// </summary>
        public void Close()
        {
            CloseDetailPopup();
            CloseSimplePopup();

            // 所持権限削除
            page.multiSetting = null;
        }

        public void OnCancelSimple()
        {
            CloseSimplePopup();
        }

        public void OnCancelSimpleAndConfirmCureStamina()
        {
            CloseSimplePopup();
            QuestStartHelper.ConfirmCureStamina(page);
        }

        public void OnOpenDetail()
        {
            // The simple popup uses the immediate close variant before the detail popup replaces
            // it.
            CloseSimplePopup(true);
            detailPopup = MultiHostSettingPopup.Open(this);
        }

        public void OnCancelDetail()
        {
            CloseDetailPopup(true);
            simplePopup = MultiSettingPopup.Open(this);
        }

        public void OnCancelDetailAndConfirmCureStamina()
        {
            CloseDetailPopup(true);
            QuestStartHelper.ConfirmCureStamina(page);
        }

        /// <summary>
        /// The parameter named page is the RoomListPage and hides the page field here.
        /// </summary>
        void OnRoomListPageOpened(RoomListPage page)
        {
            Close();

            var searchCondition = RoomSearchCondition.Default;
            // The default search condition is narrowed to this listener's quest.
            searchCondition.QuestId = Parameter.QuestId;

            page.Prepare(searchCondition);
        }
    } // class MultiSettingListener
} // class QuestSelectPage
