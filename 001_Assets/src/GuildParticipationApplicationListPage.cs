/*
 * Lists pending join applications for the player's guild and rebuilds the list after each approval
 * or rejection. The base page's observables drive the setup: the realm background is applied when
 * the page is prepared, the icon bundles are queued when resources are fetched, and the rows are
 * built after the asset bundles are ready. The subscription list is the same object the caller
 * passed in, so removals made by the rows also show in the caller's list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

public class GuildParticipationApplicationListPage : ObservablePage
{
    /// <summary>
    /// Holds the rows of the latest build; PrepareListCore replaces it on each build.
    /// </summary>
    private List<GameObject> guildParticipationApplicationListItemList;

    private List<SubscriptionInformation> subscriptionList;
    private Transform scrollViewTransform;
    private Transform gridTransform;

    public void Prepare(List<SubscriptionInformation> subscriptionList)
    {
        // Must be set before Prepare, because resource fetching and the list build both go through
        // this list.
        this.subscriptionList = subscriptionList;
        this.Prepare();
    }

    protected override void PrepareOnce()
    {
        UseGuildHeader(false);
        UseGuildSubHeader("加入申請一覧");
        OnPrepareAsObservable().Subscribe(_ => UseRealmBackground(true));
        PreparePart();
        PrepareList();
        OnWillFetchResourceAsObservable().Subscribe(_ => WillFetchResource());
    }

    private void PreparePart()
    {
        var guildParticipationApplicationList = transform.Find("GuildParticipationApplicationList").gameObject;
        Func<float, Vector3> localPosition = x =>
        {
            return transform.TransformPoint(new Vector3(x, -8, 0));
        };
        AddPart(guildParticipationApplicationList, localPosition(1000), localPosition(0));
    }

    private void PrepareList()
    {
        scrollViewTransform = transform.Find("GuildParticipationApplicationList/Scroll View");
        gridTransform = scrollViewTransform.Find("grid");
        // Counts down because DestroyImmediate detaches each child at once, which would shift the
        // indices of the remaining children if the loop counted up.
        for (var i = gridTransform.childCount - 1; i >= 0; i--)
        {
            var obj = gridTransform.GetChild(i);
            if (obj != null)
            {
                DestroyImmediate(obj.gameObject);
            }
        }

        OnPrepareAssetBundleAsObservable().Subscribe(_ =>
        {
            PrepareListCore();
            // The closure reads the field when it is disposed, so after a Reload it destroys the
            // latest rows.
            Disposable.Create(() =>
            {
                guildParticipationApplicationListItemList.ForEach(Destroy);
            }).DisposeWhenSlideOutAll(this);
            PrepareMessage();
        });
    }

    private void PrepareListCore()
    {
        var guildParticipationApplicationListItemPrefab = Resources.Load<GameObject>("Realm/Prefabs/GuildParticipationApplicationListItem");
        guildParticipationApplicationListItemList = new List<GameObject>();
        subscriptionList.ForEach(subscription =>
        {
            var guildParticipationApplicationListItem = guildParticipationApplicationListItemPrefab.AddChild(gridTransform, Vector3.zero);
            guildParticipationApplicationListItemList.Add(guildParticipationApplicationListItem);
            // Adds the row component if the prefab lacks it, and then fills the row.
            var guildParticipationApplicationListItemComponent = guildParticipationApplicationListItem.AddMissingComponent<GuildParticipationApplicationListItem>();
            guildParticipationApplicationListItemComponent.Prepare(this, subscription);
        });
        gridTransform.GetComponent<UIGrid>().Reposition();
        scrollViewTransform.GetComponent<UIScrollView>().ResetPosition();
    }

    public void RemoveSubscriptionInfo(SubscriptionInformation subscription)
    {
        // Removes only the first matching entry.
        subscriptionList.Remove(subscription);
    }

    private void WillFetchResource()
    {
        subscriptionList.ForEach(subscription =>
        {
            var leaderUnit = subscription.Player.LeaderUnit;
            ResourceService.Instance.WillFetch(leaderUnit.IconAssetBundlePath);
            ResourceService.Instance.WillFetch(subscription.Player.Degree.AssetBundlePath);
        });
        ResourceService.Instance.WillFetch("sprites/common/realmicon");
    }

    private void TeardownList()
    {
        // Clears the grid so that Reload does not lay out old rows next to new ones.
        gridTransform.DestroyChildren();
    }

    public void Reload()
    {
        TeardownList();
        PrepareListCore();
        PrepareMessage();
    }

    public void PrepareMessage()
    {
        // The message shows only when no applications remain, for example after the last one is
        // handled.
        var isSubscriptionExist = subscriptionList.Count > 0;
        transform.Find("GuildParticipationApplicationList/Message").gameObject.SetActive(!isSubscriptionExist);
    }
}
