/*
 * Builds a scrolling list of the enabled list-view banners, driven by page lifecycle events.
 * PrepareOnce caches the banners sorted by SortOrder and wires the events. On fetch it queues each
 * banner's image. When asset bundles are ready it creates one item per banner. On slide-out it
 * saves the scroll position and destroys the items. The next build reapplies the saved position,
 * so the page keeps its place.
 */
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

public class InformationListViewPage : ObservablePage
{

    private GameObject listItemPrefab;
    private UIScrollView uiScrollView;
    private UIScrollBar uiScrollBar;
    private UIGrid uiGrid;
    private List<Banner> bannerList;
    private List<EventListItem> _itemList;
    /// <summary>
    /// Created lazily, so after OnTeardown sets it to null the next access starts with a fresh
    /// empty list.
    /// </summary>
    private List<EventListItem> ItemList
    {
        get
        {
            if (_itemList == null) {
                _itemList = new List<EventListItem>();
            }
            return _itemList;
        }
        set { _itemList = value; }
    }
    /// <summary>
    /// Scroll bar value saved at teardown; 0 means nothing is restored and the list starts at its
    /// reset position.
    /// </summary>
    private float scrollPosition;

    protected override void PrepareOnce()
    {
        // The banner set is read only here, so the lists built later all use this snapshot.
        bannerList = SingletonMonoBehaviour<UserService>.Instance.Banners.Where(
            banner => banner.ListView &&
                banner.Enable)
                    .OrderBy(banner => banner.SortOrder)
                    .ToList();

        HideSubFooter();
        PrepareCache();
        PreparePart();

        OnPrepareAsObservable().Subscribe(_ =>
        {
            UseBackground("MyPage/InformationListViewPageBG");
            UseBGM(PageBgm.InformationListBgm);
        });

        OnWillFetchResourceAsObservable().Subscribe(_ =>
        {
            WillFetchAssetBundles();
        });

        OnPrepareAssetBundleAsObservable().Subscribe(_ =>
        {
            PrepareList();
        });

        OnSlideInAllAsObservable().Subscribe(_ =>
        {
            SingletonMonoBehaviour<PerformanceService>.Instance.RestituteEnergy(this);
        });

        OnSlideOutAllAsObservable().Subscribe(_ =>
        {
            OnTeardown();
        });
    }

    public void OnTeardown()
    {
        // A list that fits inside the view cannot scroll, so its position is stored as 0 and later
        // skipped.
        if (uiScrollView.shouldMoveVertically)
        {
            scrollPosition = uiScrollBar.value;
        }
        else
        {
            scrollPosition = 0f;
        }

        foreach( var item in ItemList )
        {
            Destroy(item.gameObject);
        }
        ItemList.Clear();
        ItemList = null;
    }

    protected void WillFetchAssetBundles()
    {
        foreach (var banner in bannerList)
        {
            SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(banner.ListViewBannerPath, 0);
        }
    }

    protected void PrepareCache()
    {
        listItemPrefab = Resources.Load<GameObject>("Quest/Prefabs/EventListItem");
        var grid = transform.Find("ListAnchor/Tween");
        uiScrollView = grid.FindComponent<UIScrollView>("Scroll View");
        uiScrollBar = grid.FindComponent<UIScrollBar>("Scroll Bar");
        uiGrid = grid.FindComponent<UIGrid>("Scroll View/grid");
    }

    protected void PreparePart()
    {
        var parts = transform.Find("ListAnchor/Tween").gameObject;
        AddPart(parts,
                transform.TransformPoint(new Vector3(1000, 0, 0)),
                transform.TransformPoint(new Vector3(0, 0, 0)));
    }

    protected void PrepareList()
    {
        bannerList.ForEachWithIndex((banner, index) =>
        {
            var item = CreateListItem(index);
            PrepareListItem(item, banner);
            ItemList.Add(item);
        });

        uiGrid.Reposition();
        uiScrollView.ResetPosition();

        // Restores the offset saved by OnTeardown, only when one was saved and the rebuilt list
        // can still scroll vertically.
        if (scrollPosition != 0 && uiScrollView.shouldMoveVertically)
        {
            uiScrollView.MovePositionY(scrollPosition);
        }
    }

    private void PrepareListItem(EventListItem item, Banner banner)
    {
        item.PrepareInformationListItem(banner);

        item.SetOnClick(() =>
        {
            banner.SetClick();
        });
    }

    private EventListItem CreateListItem(int index)
    {
        // Items are first placed at index times cell height, e.g. index 2 with cellHeight 100
        // gives y 200, and then the grid lays them out in Reposition.
        var position = new Vector3(0, uiGrid.cellHeight * index);

        var itemGameObject = NGUITools.AddChild(uiGrid.gameObject, listItemPrefab);
        itemGameObject.transform.localPosition = position;

        return itemGameObject.GetComponent<EventListItem>();
    }
}
