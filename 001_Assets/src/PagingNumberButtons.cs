/*
 * Shows a row of numbered buttons for a PagingListViewBase, at most maxButtonCount at once,
 * centred on the current page where the ends allow. It hooks the list view's initialize and
 * page-change callbacks in Awake. On initialize it grows or shrinks its pool of button objects to
 * fit the page count. On every page change it relabels, recolours and rewires the buttons so each
 * calls SelectPage with its own page number.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(UISimpleGrid))]
public class PagingNumberButtons : MonoBehaviour
{
    [SerializeField]
    public PagingListViewBase pagingListView;

    [SerializeField]
    private UISimpleGrid grid;

    [SerializeField]
    private GameObject buttonPrefab;

    [SerializeField]
    private int maxButtonCount = 7;

    private List<UIEventTrigger> buttons = new List<UIEventTrigger>();
    private List<Transform> buttonTransforms = new List<Transform>();
    private List<UILabel> buttonLabels = new List<UILabel>();
    private List<UISprite> buttonSprites = new List<UISprite>();

    private static readonly Color32 ACTIVE_COLOR = Color.white;
    private static readonly Color32 NOT_ACTIVE_COLOR = new Color32(150, 150, 150, 255);


    void Awake()
    {
        // Uses += on the callback properties, so pagingListView must be assigned by Awake, and
        // handlers already set stay in place.
        pagingListView.OnInitialize += OnInitialize;
        pagingListView.OnChangePage += OnChangePage;
    }

    /// <summary>
    /// PagingListViewの初期化完了時
    /// </summary>
    private void OnInitialize()
    {
        // Example: 3 pages with a limit of 7 give 3 buttons; 20 pages give 7.
        int buttonCount = Math.Min(maxButtonCount, pagingListView.PageCount);

        if (buttons.Count > buttonCount)
        {
            // 減らす場合は自分のCloneを削除
            for (int i = buttonCount; i < buttons.Count; i++)
            {
                Destroy(buttons[i].gameObject);
            }

            var removeCount = buttons.Count - buttonCount;

            buttonTransforms.RemoveRange(buttonCount, removeCount);
            buttons.RemoveRange(buttonCount, removeCount);
            buttonLabels.RemoveRange(buttonCount, removeCount);
            buttonSprites.RemoveRange(buttonCount, removeCount);
        }

        // The four lists stay index-aligned because each new button adds exactly one entry to
        // each.
        for (int i = buttons.Count; i < buttonCount; i++)
        {
            var obj = GameObjectUtil.AddChild(buttonPrefab, grid.transform, Vector3.zero);

            var transform = obj.transform;
            buttonTransforms.Add(transform);
            buttons.Add(obj.GetComponent<UIEventTrigger>());
            buttonLabels.Add(obj.GetComponent<UILabel>());
            // Each button prefab needs a child named SelectBG that carries a UISprite.
            buttonSprites.Add(transform.Find("SelectBG").GetComponent<UISprite>());
        }

        OnChangePage();

        grid.Initialize(buttonTransforms);

        for (int i = 0; i < buttonTransforms.Count; i++)
        {
            buttonTransforms[i].GetComponent<UIButtonOffset>().Initialize(buttonTransforms[i]);
        }
    }

    /// <summary>
    /// PagingListViewのページが更新されたとき
    /// </summary>
    private void OnChangePage()
    {
        int currentPageNum = pagingListView.CurrentPageNum;
        int pageCount = pagingListView.PageCount;
        // Starts half a window before the current page, never below 1, and never so late that
        // fewer than maxButtonCount pages remain. Example: 7 buttons and 20 pages give 7..13 at
        // page 10, 14..20 at page 19 (min(16, 14)), and 1..7 at page 2.
        int startPageNum = Math.Min(Math.Max(1, currentPageNum - maxButtonCount / 2), Math.Max(pageCount - maxButtonCount + 1, 1));
        int endPageNum = Math.Min(pageCount, startPageNum + maxButtonCount - 1);

        int buttonIndexer = 0;
        // The range never holds more pages than there are buttons from OnInitialize, so
        // buttonIndexer stays in bounds.
        for (int pageNum = startPageNum; pageNum <= endPageNum; pageNum++)
        {
            var button = buttons[buttonIndexer];
            var label = buttonLabels[buttonIndexer];
            var sprite = buttonSprites[buttonIndexer];

            // non active にすると hover sprite の切り替えができなくなる
            button.enabled = (pageNum != currentPageNum);

            // The NGUI EventDelegate binds SelectPage by name with the page number as its one
            // parameter, and Set replaces the handler from the previous page change.
            var eventDeilegate = new EventDelegate(pagingListView, "SelectPage");
            eventDeilegate.parameters[0].value = pageNum;
            EventDelegate.Set(button.onClick, eventDeilegate);

            var color = pageNum != currentPageNum ? NOT_ACTIVE_COLOR : ACTIVE_COLOR;
            sprite.color = color;
            label.text = pageNum.ToString();
            label.color = color;

            buttonIndexer++;
        }
    }
}
