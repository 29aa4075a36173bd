/*
 * Shows the user's presents or their received history in pages of up to 40 entries, with numbered
 * page buttons, arrows, and per-item or page-wide receive actions. PrepareOnce wires the buttons
 * once, and each prepare resets to present mode on page 1. PrepareCore sets the mode-dependent
 * labels and page buttons. SelectPage then clamps the page, recolours the buttons, shows the
 * arrows and rebuilds the list. Receiving sends the ids to the server, moves received entries from
 * Presents to PresentReceivedHistories in UserService, and reloads the current page.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using API;
using UniRx;
using UnityEngine;

public class PresentPopup : PopupComponent
{
    enum Mode
    {
        Present = 1,
        PresentReceivedHistory = 2,
    }

    /// <summary>
    /// Page count is capped at MAX_PAGE, so only the first 280 entries of a list can be reached.
    /// </summary>
    static readonly int ITEM_PER_PAGE = 40;
    static readonly int MAX_PAGE = 7;

    static readonly Color32 ACTIVE_COLOR = Color.white;
    static readonly Color32 NOT_ACTIVE_COLOR = new Color32(150, 150, 150, 255);

    List<object> receivedPresentIds;
    List<GameObject> itemList = new List<GameObject>();
    List<GameObject> presentObjects;

    [SerializeField] private UIButton allReceiveButton;
    [SerializeField] private UIButton toggleButton;
    [SerializeField] private Transform messageTransform;
    [SerializeField] private Transform numberTransform;
    [SerializeField] private Transform oddNumberTransform;
    [SerializeField] private Transform evenNumberTransform;
    [SerializeField] private UIButton leftArrowButton;
    [SerializeField] private UIButton rightArrowButton;
    [SerializeField] private UIScrollView scrollView;
    [SerializeField] private UIGrid grid;
    [SerializeField] private UIScrollBar scrollBar;

    private GameObject itemPrefab;
    private List<UIButton> numberButtonList;
    /// <summary>
    /// Maps a page number to its visible button; rebuilt by PrepareNumber so SelectPage recolours
    /// only the buttons in use.
    /// </summary>
    private Dictionary<int, UIButton> numberButtonMap = new Dictionary<int, UIButton>();
    private int selected;
    private Mode currentMode;
    /// <summary>
    /// Scrollbar value saved before a receive and restored once after the list is rebuilt; zero
    /// means there is nothing to restore.
    /// </summary>
    private float scrollPosition;

    private bool IsPresentMode { get { return currentMode == Mode.Present; } }

    protected override void PrepareOnce()
    {
        itemPrefab = Resources.Load<GameObject>("MyPage/Prefabs/PresentItem");

        PrepareButtonSound();

        PrepareNumberButton();

        PrepareArrowButton();

        OnPrepareAsObservable().Subscribe(_ =>
        {
            gameObject.SetActive(true);
            currentMode = Mode.Present;
            PrepareCore(1);
            SetBackKey(OnClose);
        })
        .AddTo(this);

        OnCloseAsObservable().Subscribe(_ =>
        {
            ReleaseListItem();
        })
        .AddTo(this);
    }

    private void PrepareButtonSound()
    {
        foreach (var button in GetComponentsInChildren<UIButton>(true))
        {
            NGUITools.AddMissingComponent<SoundEffectComponent>(button.gameObject).AddMissingEvent();
        }
    }

    private void PrepareNumberButton()
    {
        Enumerable.Concat(evenNumberTransform.GetComponentsInChildren<UIButton>(true), oddNumberTransform.GetComponentsInChildren<UIButton>(true))
            .Select(button =>
            {
                var label = button.GetComponent<UILabel>();
                // The label is read at click time, so a button reports whatever page number
                // PrepareNumber last wrote to it.
                return button.OnClickAsObservable().Select(_ => int.Parse(label.text));
            })
            .Merge()
            .Where(page => selected != page)
            .Subscribe(SelectPage)
            .AddTo(this);
    }

    private void PrepareArrowButton()
    {
        var nextLeftObservable = rightArrowButton.OnClickAsObservable()
            .Select(_ => 1);

        var nextRightObservable = leftArrowButton.OnClickAsObservable()
            .Select(_ => -1);

        // The right arrow adds 1 and the left arrow subtracts 1; steps before the first page or
        // past the last page are dropped.
        nextLeftObservable
            .Merge(nextRightObservable)
            .Select(next => selected + next)
            .Where(next => next >= 1 && next <= GetPageCount())
            .Subscribe(SelectPage)
            .AddTo(this);
    }

    // ページ数取得
    private int GetPageCount()
    {
        // Integer division rounds up to whole pages: 0 or 40 entries give 1 page, 41 give 2, and
        // 400 give 10, clamped to 7.
        return Mathf.Clamp((GetContentsByType(currentMode).Count - 1) / ITEM_PER_PAGE + 1, 1, MAX_PAGE);
    }

    // 表示の大枠準備
    private void PrepareCore(int page)
    {
        PrepareCore(page, true);
    }

    private void PrepareCore(int page, bool resetScrollPosition)
    {
        // トグルボタン切り替え
        string toggleTargetLabel = IsPresentMode ? "履歴を見る" : "ボックスに戻る";
        toggleButton.transform.Find("Label").GetComponent<UILabel>().text = toggleTargetLabel;

        // 受け取りボタンの表示/非表示切り替え
        allReceiveButton.gameObject.SetActive(IsPresentMode);

        // メッセージの表示切り替え
        string message = IsPresentMode ? "プレゼントボックスには何も送られていません" : "プレゼントの受け取り履歴がありません";
        messageTransform.GetComponent<UILabel>().text = message;
        // The empty-list message appears only when the current mode's list has no entries.
        messageTransform.gameObject.SetActive(GetContentsByType(currentMode).Count == 0);

        // ページリスト切り替え
        PrepareNumber(page);

        // 表示コンテンツ切り替え
        SelectPage(page, resetScrollPosition);
    }
    
    private void SelectPage(int page)
    {
        SelectPage(page, true);
    }

    private void SelectPage(int page, bool resetScrollPosition)
    {
        var total = GetPageCount();
        // When a receive shrinks the list, a page past the end falls back to the last page.
        // Emptying page 2 of 41 entries leaves 1 page, so page 1 is shown and the scroll is reset.
        if (page > total)
        {
            resetScrollPosition = true;  // ページ数変更時はスクロール位置を初期化する
            page = total;  // 表示ページ外が指定された場合は最終ページに移動
        }

        // Reselecting the same page, as Reload does, asks UpdateButtonColor to apply the colours
        // immediately.
        var immediate = selected == page;

        // Current page
        selected = page;

        // 数字ボタン切り替え
        foreach (var numberButton in numberButtonMap)
        {
            UpdateButtonColor(numberButton.Value, (numberButton.Key != selected) ? NOT_ACTIVE_COLOR : ACTIVE_COLOR, immediate);
        }

        // 矢印切り替え
        PrepareArrow(selected);

        // 表示分リスト再作成
        PrepareList(selected, resetScrollPosition);
    }

    private void UpdateButtonColor(UIButton button, Color color)
    {
        UpdateButtonColor(button, color, false);
    }

    private void UpdateButtonColor(UIButton button, Color color, bool immediate)
    {
        button.defaultColor = button.hover = button.pressed = color;

        if (immediate)
        {
            button.SetEnabled(button.isEnabled, true);
        }
    }

    public void PrepareNumber(int page)
    {
        // 数字ボタン切り替え
        var maxPage = GetPageCount();
        // Odd page counts use the 7-slot group and even counts the 6-slot group. skip is the
        // number of leading slots left hidden on each side, which centres the shown numbers.
        bool even = (maxPage % 2 == 0);
        var total = !even ? MAX_PAGE : (MAX_PAGE - 1);
        var skip = (total - maxPage) / 2;
        numberButtonMap.Clear();
        evenNumberTransform.gameObject.SetActive(even);
        oddNumberTransform.gameObject.SetActive(!even);
        (!even ? oddNumberTransform : evenNumberTransform)
            .Cast<Transform>()
            .OrderBy(t => int.Parse(t.name))
            .ForEachWithIndex((transform, i) =>
            {
                // Slots are taken in numeric name order and counted from 1, and each gets the page
                // number i - skip. For 3 pages the odd group shows 1 to 3 in slots 3 to 5; for 4
                // pages the even group shows 1 to 4 in slots 2 to 5.
                var name = i - skip;
                if (name <= 0 || name > maxPage)
                {
                    transform.gameObject.SetActive(false);
                    return;
                }
                transform.gameObject.SetActive(true);
                transform.GetComponent<UILabel>().text = name.ToString();
                var button = transform.GetComponent<UIButton>();
                UpdateButtonColor(button, NOT_ACTIVE_COLOR, true);
                numberButtonMap[name] = button;
            }, 1);
    }

    public void PrepareArrow(int page)
    {
        // 矢印切り替え
        leftArrowButton.gameObject.SetActive(page > 1);
        rightArrowButton.gameObject.SetActive(page < GetPageCount());
    }

    private List<Present> GetContentsByType(Mode type)
    {
        // Reads the UserService lists that ReceiveCore removes from and adds to, so the page count
        // follows each receive.
        return type == Mode.Present ? SingletonMonoBehaviour<UserService>.Instance.Presents : SingletonMonoBehaviour<UserService>.Instance.PresentReceivedHistories;
    }

    public IEnumerable<Present> GetPresents(int page)
    {
        var plist = GetContentsByType(currentMode);
        // Sorts by ReceivedDate descending and slices one page: page 2 skips 40 and takes the next
        // 40. The query is deferred, so each enumeration reads the list again.
        return plist
            .OrderByDescending(present => present.ReceivedDate)
            .Skip(ITEM_PER_PAGE * (page - 1))
            .Take(ITEM_PER_PAGE);
    }

    private void PrepareList(int page, bool resetScrollPosition)
    {
        // Enumerated twice below, once to queue assets and once after the fetch, each time against
        // the list as it stands then.
        var presents = GetPresents(page);

        // 表示し直しの場合はリストを先に空にする
        ReleaseListItem();

        // Queues each shown item's asset bundle so the icons can be drawn once the single Fetch
        // below completes.
        foreach (var present in presents)
        {
            Item.WillFetchAssetBundle((ItemType)present.ItemTypeId, present.ChildMasterId, present.Params);
        }

        SingletonMonoBehaviour<ResourceService>.Instance.Fetch().Done(() =>
        {
            var parent = grid.transform;
            foreach (var present in presents)
            {
                var itemObject = GameObjectUtil.AddChild(itemPrefab, parent, Vector3.zero, false, true);
                var listItem = itemObject.GetComponent<PresentPopupItem>();

                itemList.Add(itemObject);

                listItem.Prepare(this, present, IsPresentMode);
            }
            grid.Reposition();

            // A reset scrolls to the top, then to the position ReceiveCore saved if the content
            // can scroll vertically. Otherwise the current position is kept but pulled back inside
            // the content bounds.
            if (resetScrollPosition)
            {
                scrollView.ResetPosition();
                if (scrollPosition != 0 && scrollView.shouldMoveVertically)
                {
                    scrollView.MovePositionY(scrollPosition);
                    scrollPosition = 0;
                }
            }
            else
            {
                scrollView.RestrictWithinBounds(true);
            }
        });
    }

    // 再読み込み
    public void Reload(bool resetScrollPosition)
    {
        PrepareCore(selected, resetScrollPosition);
    }

    public void OnReceiveClick(Present present)
    {
        ReceiveCore(new Present[] { present });
    }

    public void OnAllReceiveClick()
    {
        string message = string.Empty;
        // Confirms and receives only the entries on the selected page, up to 40, not the whole
        // list.
        if (itemList.Count > 0)
        {
            message = "画面内のアイテムを\n全て受け取りますか？";
            Popup.Instance.Confirm(message).Done(() =>
            {
                ReceiveCore(GetPresents(selected));
            });
        }
        else
        {
            message = "受け取れるアイテムがありません。";
            Popup.Instance.Message(message);
        }
        
    }

    public void OnToggleClick()
    {
        if (currentMode == Mode.Present)
        {
            currentMode = Mode.PresentReceivedHistory;
        }
        else if (currentMode == Mode.PresentReceivedHistory)
        {
            currentMode = Mode.Present;
        }
        PrepareCore(1);
    }

    // 受け取り処理
    private void ReceiveCore(IEnumerable<Present> presents)
    {
        // Materialised once so the same entries are used for the request and for the update
        // afterwards.
        var plist = presents.ToList();
        if(plist.Count == 0)
        {
            return;
        }

        // リスト再読み込みのためにスクロールの位置を取得
        if (scrollBar.value > 0.0f && scrollView.shouldMoveVertically)
        {
            scrollPosition = scrollBar.value;
        }
       
        var request = new ReceivePresentsRequest();
        request.PresentIds = plist
                                .Select(present => (object)present.Id)
                                .ToList();
        request.StartWith().Done(res =>
        {
            var response = (res as ReceivePresentsResponse);

            // ステータス・ユーザー情報更新
            UserService.Instance.UpdateFromResponse(response.Updates);
            UserService.Instance.UpdateFromResponse(response.Wallet);
            UserService.Instance.UpdateItemsFromResponses(response.Items);
            UserService.Instance.AddUnitsFromResponses(response.Units);
            UserService.Instance.UpdateUnitsFromResponses(response.Units);
            UserService.Instance.UpdateRegaliaFromResponse(response.Regalias);

            // プレゼントボックス内部データ更新
            var receivedIds = response.ReceivedIds.ConvertAll(id => id.ToString());
            foreach(var present in plist)
            {
                if(receivedIds.Contains(present.Id))
                {
                    SingletonMonoBehaviour<UserService>.Instance.Presents.Remove(present);
                    SingletonMonoBehaviour<UserService>.Instance.PresentReceivedHistories.Add(present);
                }
            }

            // With more than one present left, the rebuilt page returns to the saved scroll
            // position; otherwise the current scroll is just kept within bounds.
            Reload(UserService.Instance.Presents.Count > 1);
        });
        
    }

    public void OnClose()
    {
        Close();
    }

    private void ReleaseListItem()
    {
        itemList.ForEach(listItem =>
        {
            // Unity's Destroy takes effect only at the end of the frame, so detaching first keeps
            // the old item out of the grid while it is rebuilt.
            listItem.transform.parent = null; // デフォルト解放のレイアウト崩れ対策
            Destroy(listItem);
        });
        itemList.Clear();
    }
}
