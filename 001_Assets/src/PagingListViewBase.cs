/*
 * Splits a list of items into fixed-size pages and draws one page at a time into a UISimpleGrid.
 * Initialize and each page change clear the previous page's objects, take the slice of items for
 * the requested page, wait for the subclass to load assets and then build one Transform per item.
 * Callbacks report initialization, each draw and each page change. Page numbers start at 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public abstract class PagingListViewBase : MonoBehaviour
{
    public Action OnInitialize
    {
        get;
        set;
    }

    public Action OnDrawPage
    {
        get;
        set;
    }

    public Action OnChangePage
    {
        get;
        set;
    }

    public abstract int PageCount { get; set; }

    public abstract int CurrentPageNum { get; }

    /// <summary>
    /// 指定ページへ遷移
    /// </summary>
    public abstract void SelectPage(int pageNum);

    /// <summary>
    /// 前のページへ遷移
    /// </summary>
    public abstract void PreviousPage();

    /// <summary>
    /// 次のページへ遷移
    /// </summary>
    public abstract void NextPage();
}

[RequireComponent(typeof(UISimpleGrid))]
public abstract class PagingListViewBase<TItem> : PagingListViewBase
{
    public int ItemPerPage
    {
        get { return itemPerPage; }
    }

    public List<TItem> Items
    {
        get { return items; }
    }

    public int ItemCount
    {
        get { return items.Count; }
    }

    public override int PageCount { get; set; }

    public override int CurrentPageNum
    {
        get { return currentPageNum; }
    }

    public List<TItem> CurrentPageItems
    {
        get { return currentPageItems; }
    }


    [SerializeField]
    private int itemPerPage = 40;

    private List<TItem> items;
    private int currentPageNum = 1;
    private List<TItem> currentPageItems;
    private List<Transform> itemTransformList;

    [SerializeField]
    protected UISimpleGrid grid;


    public void Initialize(List<TItem> itemList, int pageNum = 0)
    {
        // 初期化
        Clear();

        items = itemList;
        // Example: 85 items at 40 per page give ceil(2.125) = 3 pages; an empty list still counts
        // as one page.
        PageCount = ItemCount == 0 ? 1 : (int)Math.Ceiling((float)ItemCount / itemPerPage);

        // 指定ページ描画
        DrawPage(Math.Max(1, Math.Min(Math.Abs(pageNum), PageCount)))
        .Done(() =>
        {
            if (OnInitialize != null)
            {
                OnInitialize();
            }
        });
    }

    private Promises.Promise DrawPage(int pageNum)
    {
        // Set before the asset load finishes, so CurrentPageNum already reports the new page while
        // OnDrawPage has not fired yet.
        currentPageNum = pageNum;

        // Example: page 2 at 40 per page takes items 40 to 79; the last page can be shorter.
        currentPageItems =
            items
            .Skip(itemPerPage * (CurrentPageNum - 1))
            .Take(itemPerPage)
            .ToList();

        return PrepareAssetBundle(currentPageItems)
        .Done(() =>
        {
            var itemTransformList = new List<Transform>(currentPageItems.Count);

            for (int i = 0; i < currentPageItems.Count; i++)
            {
                var item = currentPageItems[i];

                var itemObject = PrepareItemObject(item);

                itemTransformList.Add(itemObject);
            }

            // The field is replaced only after the whole page is built, and Clear destroys
            // whatever it holds at that time.
            this.itemTransformList = itemTransformList;

            grid.Initialize(itemTransformList);

            if (OnDrawPage != null)
            {
                OnDrawPage();
            }
        });
    }


    /// <summary>
    /// 初期化
    /// </summary>
    private void Clear()
    {
        // The list is null before the first draw completes, so the first Initialize has nothing to
        // destroy.
        if (itemTransformList != null)
        {
            for (int i = 0; i < itemTransformList.Count; i++)
            {
                Destroy(itemTransformList[i].gameObject);
            }

            itemTransformList.Clear();
        }
    }

    /// <summary>
    /// 指定ページを表示
    /// </summary>
    /// <param name="pageNum"></param>
    protected virtual void ChangePage(int pageNum)
    {
        Clear();

        // 指定ページ描画
        DrawPage(pageNum)
            .Done(() =>
            {
                if (OnChangePage != null)
                {
                    OnChangePage();
                }
            });
    }

    /// <summary>
    /// 指定ページへ遷移
    /// </summary>
    public override void SelectPage(int pageNum)
    {
        // ページ数より大きい場合、または0以下の場合は何も起こさず終了
        if (pageNum > PageCount || pageNum <= 0)
        {
            return;
        }

        // 現在表示しているページと同じだったら何も起こさず終了
        if (pageNum == CurrentPageNum)
        {
            return;
        }

        ChangePage(pageNum);
    }

    /// <summary>
    /// 前のページへ遷移
    /// </summary>
    public override void PreviousPage()
    {
        // On page 1 this asks for page 0, which SelectPage ignores; NextPage on the last page is
        // ignored the same way.
        SelectPage(CurrentPageNum - 1);
    }

    /// <summary>
    /// 次のページへ遷移
    /// </summary>
    public override void NextPage()
    {
        SelectPage(CurrentPageNum + 1);
    }

    protected abstract Promises.Promise PrepareAssetBundle(List<TItem> items);

    protected abstract Transform PrepareItemObject(TItem item);
}
