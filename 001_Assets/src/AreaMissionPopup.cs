/*
 * Builds a scrollable list of an area's clear bonuses and shows or hides it as a popup. Prepare
 * must run before Show, because it fills itemList and clearIndex, and OnOpened uses clearIndex to
 * scroll to the last cleared row after the open tween. Hide plays the tween backward, and the
 * tween's finish callback destroys the items and deactivates the object.
 */
using System.Collections.Generic;
using UnityEngine;

public class AreaMissionPopup : MonoBehaviour {
    [SerializeField] private UIScrollView scrollView;
    [SerializeField] private UIGrid grid;
    [SerializeField] private GameObject itemPrefab;

    private Area area;
    private List<AreaClearBonusListItem> itemList;
    private System.Action onClose;
    private bool isVisible;
    /// <summary>
    /// Index of the last bonus whose item reports IsClear. It stays 0 when no item is clear, the
    /// same value as when only the first bonus is clear.
    /// </summary>
    private int clearIndex;

    public void Prepare(Area area) {
        this.area = area;
        PrepareList(this.area);
    }

    private void PrepareList(Area area) {
        var areaClearBonuses = area.AreaClearBonuses;

        itemList = new List<AreaClearBonusListItem>(areaClearBonuses.Count);
        clearIndex = 0;
        for (int i = 0; i < areaClearBonuses.Count; i++) {
            var areaClearBonus = areaClearBonuses[i];
            var item = InstantiateListItem(i, areaClearBonus);
            itemList.Add(item);
            // Later clear items overwrite earlier ones. With bonuses 0 to 2 clear and bonus 3 not,
            // clearIndex ends at 2.
            if (item.IsClear) {
                clearIndex = i;
            }
        }
        grid.Reposition();
        // Row 0 is already in view, so the list scrolls only for a later row, and only when its
        // content overflows vertically.
        if (clearIndex != 0 && scrollView.shouldMoveVertically) {
            scrollView.MoveIndexRow(clearIndex);
        }
    }

    /// <summary>
    /// Works only after Prepare, which creates itemList. It destroys each item's GameObject and
    /// drops the references so Prepare can build the list again.
    /// </summary>
    private void Teardown() {
        foreach (var item in itemList) {
            Destroy(item.gameObject);
        }
        itemList.Clear();
        itemList = null;
        area = null;
    }

    private AreaClearBonusListItem InstantiateListItem(int index, API.AreaClearBonusResponse areaClearBonus) {
        GameObject go = NGUITools.AddChild(grid.gameObject, itemPrefab);
        var item = go.GetComponent<AreaClearBonusListItem>();
        item.Prepare(area, index, areaClearBonus);
        return item;
    }

    public void Show() {
        if (isVisible) {
            return;
        }
        UIPlayTween tween = this.GetComponent<UIPlayTween>();
        if (tween != null) {
            // The true flag makes OnOpened a one-shot listener, so repeated opens don't stack
            // callbacks.
            EventDelegate.Add(tween.onFinished, OnOpened, true);
            tween.Play(true);
        }
        SingletonMonoBehaviour<BackKeyService>.Instance.AddHandler(OnBackKey);
        isVisible = true;
    }

    public void Hide() {
        if (!isVisible) {
            return;
        }

        // The flag is cleared first, so a second Hide during the closing tween returns early.
        isVisible = false;
        SingletonMonoBehaviour<BackKeyService>.Instance.RemoveHandler(OnBackKey);
        UIPlayTween tween = this.GetComponent<UIPlayTween>();
        if (tween != null) {
            // Teardown and deactivation run only from this finish callback, so without a
            // UIPlayTween the items stay alive.
            EventDelegate.Add(tween.onFinished, OnClosed, true);
            tween.Play(false);
        }
    }

    public void OnClickOk() {
        Hide();
    }

    private void OnBackKey() {
        Hide();
    }

    private void OnOpened() {
        // Layout and scroll are redone once the open tween completes. The scroll is reset first so
        // MoveIndexRow starts from a known position.
        grid.Reposition();
        scrollView.ResetPosition();
        if (clearIndex != 0 && scrollView.shouldMoveVertically) {
            scrollView.MoveIndexRow(clearIndex);
        }
    }

    private void OnClosed() {
        Teardown();
        gameObject.SetActive(false);
        if (onClose != null) {
            onClose();
            onClose = null;
        }
    }
}
