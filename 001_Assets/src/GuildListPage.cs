/*
 * Shows a list of guilds that a caller passes in together with a title and a mode, and restores
 * the last scroll position when the page is shown again. The two-argument Prepare stores the data
 * and then runs the shared Prepare, which queues icon downloads and waits for the asset bundles to
 * load. When they are ready, it enables the page, builds one item per guild from a Resources
 * prefab and slides the page in. The items are destroyed through eventResources, which is disposed
 * after slide-out in Teardown, at the start of the next Prepare, or on destroy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using API;
using UniRx;

public class GuildListPage : Page
{
    [SerializeField]
    private CompositeDisposable eventResources;
    [SerializeField]
    private List<Guild> guilds;
    [SerializeField]
    private string title;
    [SerializeField]
    private Action mode;

    public enum Action { SUBSCRIPTION, RECOMMENDED_SEARCH, SEARCH };
    /// <summary>
    /// Saved scroll bar value (0 to 1) that is reapplied on the next PrepareList; 0 means start at
    /// the top.
    /// </summary>
    [SerializeField]
    private float scrollPosition;
    [SerializeField]
    private UIScrollView scrollView;
    [SerializeField]
    private UIScrollBar scrollBar;

    /// <summary>
    /// Entry point for other pages: the fields must be set before the shared Prepare runs, because
    /// the asset bundle step and the list both read them.
    /// </summary>
    public void Prepare(List<Guild> guilds, string title, Action mode)
    {
        this.guilds = guilds;
        this.title = title;
        this.mode = mode;
        Prepare();
    }

    public override void Prepare()
    {
        SingletonMonoBehaviour<PerformanceService>.Instance.WasteEnergy(this);
        // Disposing the previous set destroys items left from an earlier showing before new ones
        // are added to the grid.
        if (eventResources != null && !eventResources.IsDisposed)
        {
            eventResources.Dispose();
        }
        eventResources = new CompositeDisposable();
        UseSubFooter();
        UseSubHeader(title);
        UseRealmBackground(false);
        PreparePart();
        Prepared();
        // The list is built only after the queued icon bundles have loaded, so the item prefabs
        // can find their leader icons.
        PrepareAssetBundle().Done(() =>
        {
            Enable();
            PrepareList();

            SlideInAll().Done(() =>
            {
                SingletonMonoBehaviour<PerformanceService>.Instance.RestituteEnergy(this);
            });
        });
    }

    public override void Teardown()
    {
        // Saves the position only if the list can scroll and is not at the top, so a short list
        // leaves the old value untouched.
        if (scrollBar.value > 0 && scrollView.shouldMoveVertically)
        {
            scrollPosition = scrollBar.value;
        }
        SlideOutAll().Done(() =>
        {
            eventResources.Dispose();
            eventResources = null;
            Disable();
        });
    }

    private void PrepareList()
    {
        scrollView = transform.Find("GuildList/List/Scroll View").GetComponent<UIScrollView>();
        scrollBar = transform.Find("GuildList/List/Scroll Bar").GetComponent<UIScrollBar>();
        var gridTransform = scrollView.transform.Find("Grid");
        var messageTransform = transform.Find("GuildList/Message");
        // Removes items left in the grid (each carries a UIDragScrollView) at once, so that
        // Reposition lays out only the new items.
        foreach (var drag in gridTransform.GetComponentsInChildren<UIDragScrollView>())
        {
            if (drag != null)
            {
                DestroyImmediate(drag.gameObject);
            }
        }
        var guildListItemPrefab = Resources.Load<GameObject>("Realm/Prefabs/GuildListItem");
        scrollView.gameObject.SetActive(true);
        var guildListItemList = new List<GameObject>();
        if (guilds.Count > 0)
        {
            guilds.ForEach(guild =>
            {
                var guildListItem = guildListItemPrefab.AddChild(gridTransform, Vector3.zero);
                guildListItemList.Add(guildListItem);
                guildListItem.GetComponent<GuildListItem>().Prepare(guild);
            });
            messageTransform.gameObject.SetActive(false);
        }
        else
        {
            // An empty result shows a message chosen by mode instead of items.
            messageTransform.GetComponent<UILabel>().text = MessageTextByMode();
            messageTransform.gameObject.SetActive(true);
        }
        gridTransform.GetComponent<UIGrid>().Reposition();
        scrollView.ResetPosition();
        // Example: a value of 0.4 saved by Teardown scrolls the rebuilt list back to that point.
        if (scrollPosition != 0 && scrollView.shouldMoveVertically)
        {
            scrollView.MovePositionY(scrollPosition);
        }
        // The closure holds this build's items, so disposing eventResources destroys exactly these
        // items.
        eventResources.Add(Disposable.Create(() =>
        {
            guildListItemList.ForEach(Destroy);
        }));
    }

    private void PreparePart()
    {
        var guildList = transform.Find("GuildList").gameObject;
        // Passes a start point 1000 local units to the right and an end point at the page origin,
        // both turned into world space.
        AddPart(guildList, transform.TransformPoint(new Vector3(1000, 0, 0)), transform.TransformPoint(new Vector3(0, 0, 0)));
    }

    protected override void PrepareAssetBundleCore()
    {
        // For each guild, queues the leader's icon bundle and then the shared realm icon sprite
        // sheet; nothing is queued if no list has been given.
        if (guilds != null)
        {
            guilds.ForEach(guild =>
            {
                var leaderUnit = guild.Master.LeaderUnit;
                ResourceService.Instance.WillFetch(leaderUnit.IconAssetBundlePath);
            });
            ResourceService.Instance.WillFetch("sprites/common/realmicon");
        }
    }

    public string MessageTextByMode()
    {
        // Stays empty only if mode holds a value outside the three enum members.
        var result = String.Empty;
        switch (mode)
        {
            case Action.SUBSCRIPTION:
                result = "現在申請中のギルドはありません";
                break;
            case Action.RECOMMENDED_SEARCH:
                result = "ギルドが見つかりませんでした";
                break;
            case Action.SEARCH:
                result = "条件に一致するギルドがありません";
                break;
        }
        return result;
    }

    void OnDestroy()
    {
        if (eventResources != null)
        {
            eventResources.Dispose();
        }
    }
}
