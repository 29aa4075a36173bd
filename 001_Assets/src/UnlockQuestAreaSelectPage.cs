/*
 * Lists the areas that need an unlock item and are not in the current week's area set, each shown
 * as a locked entry. A tap checks whether the player owns enough keys, then asks for confirmation
 * and sends the unlock request. After a successful unlock it updates user data and the unlock
 * state, rebuilds the page stack with the main chapter page and opens the week quest page.
 * weekAreas is set at the start of Prepare, before PrepareAssetBundle, because both the banner
 * pass and the list pass filter areas against it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UnlockQuestAreaSelectPage : Page {
    private UIScrollView uiScrollView = null;
    private UIGrid uiGrid = null;
    private GameObject questListItemPrefab = null;
    /// <summary>
    /// A snapshot of the week's areas taken at server time when Prepare runs; FindUnlockQuestAreas
    /// leaves these areas out.
    /// </summary>
    private List<Area> weekAreas;

    public override void Prepare() {
        SingletonMonoBehaviour<PerformanceService>.Instance.WasteEnergy(this);
        // This must be assigned before PrepareAssetBundle, because PrepareAssetBundleCore calls
        // FindUnlockQuestAreas, which reads weekAreas.
        weekAreas =  SingletonMonoBehaviour<UserService>.Instance.FindWeekAreas(TimeTools.NowServerTime);

        UseQuestBackground(1);
        UseBGM(PageBgm.MyPage);
        HideQuestSubHeader();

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
        EventListItem[] itemList = transform.GetComponentsInChildren<EventListItem>();
        foreach (EventListItem item in itemList) {
            item.Teardown();
            UnityEngine.Object.Destroy(item.gameObject);
        }

        SlideOutAll().Done(Disable);
    }

    protected override void PrepareAssetBundleCore() {
        // クエスト解放で開けるエリアを取得
        List<Area> unlockQuestAreas = FindUnlockQuestAreas();

        // クエスト解放で開けるエリアの一番最初のステージのバナー画像をロードする
        unlockQuestAreas.ForEachWithIndex((area, index) => {
            // LINQ First throws InvalidOperationException if no stage in StageMap belongs to the
            // area; otherwise the first matching stage in enumeration order is used.
            var stage = SingletonMonoBehaviour<UserService>.Instance.StageMap.Values
                    .First(_stage => _stage.Master.AreaId == area.Id);
            // The banner is named by the stage id; stage 1001 gives "sprites/quest/banner/1001".
            SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(string.Format("sprites/quest/banner/{0}", stage.Id));
        });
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
        // This recomputes the same list as the banner pass, so the items line up with the banners
        // fetched earlier.
        List<Area> unlockQuestAreas = FindUnlockQuestAreas();

        unlockQuestAreas.ForEachWithIndex((area, index) => {
            var unlockQuestInformation = SingletonMonoBehaviour<UserService>.Instance.Player.UnlockQuestInformation;
            // When an unlock is active, its area is left out of the list.
            if (unlockQuestInformation.IsUnlockEnabled && area.Id == SingletonMonoBehaviour<UserService>.Instance.Player.UnlockQuestInformation.LastUnlockAreaId) { // 現在解放中のエリアも表示しない
                return;
            }

            // The starting y uses the index in the full list, so a skipped area leaves its slot
            // empty until the grid's Reposition runs.
            var localPosition = new Vector3(0, uiGrid.cellHeight * index);
            var gameObject = NGUITools.AddChild(uiGrid.gameObject, questListItemPrefab);
            gameObject.transform.localPosition = localPosition;

            var eventListItem = gameObject.GetComponent<EventListItem>();
            eventListItem.PrepareWeekListItem(area, true);
            // Every entry here is shown locked, since these areas can only be opened with a key.
            eventListItem.SetLock(true);
            eventListItem.SetOnClick(() => {
                // The unlock request is sent only when the popup promise resolves; a rejection
                // does nothing.
                ShowUnlockConfirmationPopup(area).Done(() => {
                    ExecuteUnlockQuest(area);
                }).Fail(() => {
                    // キャンセルして何も起こさない
                });
            });
        });
    }


    /// <summary>
    /// An area qualifies when it has a play condition with an UnlockItemId above 0 and is not
    /// contained in weekAreas.
    /// </summary>
    private List<Area> FindUnlockQuestAreas() {
        return
            SingletonMonoBehaviour<UserService>.Instance.AreaMap.Values
                .Where(area => {
                    return area.PlayAreaCondition != null && area.PlayAreaCondition.UnlockItemId > 0 &&
                            !weekAreas.Contains(area);
                })
                .ToList();
    }

    /// <summary>
    /// 解放に必要なアイテムを所持していれば解放する確認ポップアップを表示
    /// 所持していない場合は入手できるチャレンジ時間を通知して何もしない
    /// </summary>
    /// <param name="area"></param>
    /// <returns></returns>
    private Promises.Promise ShowUnlockConfirmationPopup(Area area) {
        var deffered = new Promises.Deferred();

        string title = "クエスト解放の確認";
        string message = string.Empty;

        int requiredItemId = area.PlayAreaCondition.UnlockItemId;
        int requiredItemCount = area.PlayAreaCondition.UnlockItemCount;
        string requiredItemName = area.PlayAreaCondition.UnlockItemName;
        // Finds the owned unlock item among items of type UnlockQuestItem by matching its Id; if
        // there is no match, the owned count is 0.
        Item unlockQuestItem = SingletonMonoBehaviour<UserService>.Instance.ItemList
            .Where(item => item.ItemType == ItemType.UnlockQuestItem)
            .FirstOrDefault(item => ((UnlockQuestItem)item).Id == requiredItemId);
        int ownedItemCount = (unlockQuestItem != null) ? unlockQuestItem.Count : 0;

        // 解放に必要なアイテム所持数に満たない場合は確認表示しない
        if (ownedItemCount < requiredItemCount) {
            title = "注意";
            message = string.Format("{0}が不足しています\n所持数 {1}\n必要数 {2}", requiredItemName, ownedItemCount, requiredItemCount);
            Popup.Instance.Message(message, title);
            return deffered.Reject();
        }

        // 確認
        var unlockQuestInformation = SingletonMonoBehaviour<UserService>.Instance.Player.UnlockQuestInformation;
        // When an unlock is already active, the message names the currently unlocked area and
        // warns that it can no longer be challenged.
        if (unlockQuestInformation.IsUnlockEnabled) { // すでに解放中のエリアを解除する場合の確認文言
            // AreaMap is indexed by LastUnlockAreaId, so that area must be present in the map.
            var currentUnlockArea = SingletonMonoBehaviour<UserService>.Instance.AreaMap[unlockQuestInformation.LastUnlockAreaId];
            message = string.Format("現在{0}を{1}個所持しています\n鍵を{2}個使用して\nクエストを解放しますか？\n現在解放中のクエスト({3})は挑戦できなくなります。",
                requiredItemName, ownedItemCount, requiredItemCount, currentUnlockArea.Master.Name);
        } else {
            message = string.Format("現在{0}を{1}個所持しています\n鍵を{2}個使用して\nクエストを解放しますか？\n挑戦可能時間：15分",
                requiredItemName, ownedItemCount, requiredItemCount);
        }
        
        // Only the confirm's Done is wired, so cancelling leaves the deferred pending and neither
        // the caller's Done nor its Fail runs.
        Popup.Instance.Confirm(message, title).Done(() => {
            deffered.Resolve();
        });

        return deffered.Promise();
    }

    private void ExecuteUnlockQuest(Area area) {
        var requester = new API.Requester();
        var request = new API.UseUnlockQuestItemRequest();
        // The request carries only the area id; the server response supplies the updated unlock
        // state.
        request.AreaId = area.Id;

        requester.Add(request).Done((response) => {
            var unlockResponse = (API.UseUnlockQuestItemResponse)response;

            // ユーザー情報更新
            SingletonMonoBehaviour<UserService>.Instance.UpdateFromResponse(unlockResponse.Updates);
            // クエスト解放情報更新
            int lastUnlockAreaId = unlockResponse.LastUnlockAreaId;
            int lastQuestUnlockedAt = unlockResponse.LastQuestUnlockedAt;
            int lastUnlockAvailableMinutes = unlockResponse.LastUnlockAvailableMinutes;
            var unlockQuestInformation = SingletonMonoBehaviour<UserService>.Instance.Player.UnlockQuestInformation;
            // The unlock time arrives as an int and is converted through TimeTools.TimeAt before
            // it is stored with the area id and available minutes.
            unlockQuestInformation.UpdateFromAPI(lastUnlockAreaId, TimeTools.TimeAt(lastQuestUnlockedAt), lastUnlockAvailableMinutes);

            //　画面遷移
            Teardown();
            // Clearing the stack drops the pages that led here, so the back path becomes the
            // chapter page and then the week page.
            Page.stack.Clear();

            var anchor = new Anchor(0, 0, 0, 0);
            var go = PreparePrefab("Quest/Prefabs", "MainStoryChapterAreaSelect", Page.manager.L2Object, anchor);
            var mainPage = go.GetComponent<ChapterAreaSelectPage>();
            // The main chapter page is built and pushed without Prepare, so it only serves as the
            // back target of the week page.
            Page.stack.Push(mainPage);

            var go2 = PreparePrefab("Quest/Prefabs", "WeekQuestAreaSelect", Page.manager.L2Object, anchor);
            var page = go2.GetComponent<WeekQuestAreaSelectPage>();
            page.Prepare();
        }).Fail((response) => {
            // On failure the error message is only logged; the page stays as it is.
            UnityEngine.Debug.Log(((API.ErrorResponse)response).Message);
        });

        // Start runs after the Done and Fail handlers are attached.
        requester.Start();
    }
}
