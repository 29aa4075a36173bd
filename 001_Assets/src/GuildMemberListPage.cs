/*
 * Shows the member list of one guild under the guild header and remembers the scroll position
 * across showings. Prepare clears earlier items, sets up the header, background and music, and
 * registers the sliding part. Only when the guild has a member list does it queue asset bundles,
 * then enable the page, build a GuildMemberListItem per member and slide in. Teardown saves the
 * scroll position, and after slide-out it disposes eventResources, which tears down and destroys
 * every row it built.
 */
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using API;

public class GuildMemberListPage : Page
{
    [SerializeField]
    private CompositeDisposable eventResources;

    [SerializeField]
    private Guild guild;
    /// <summary>
    /// Page handed to each row; rows use it to decide whether the player page shows a guild detail
    /// button.
    /// </summary>
    [SerializeField]
    private Page parentPage;

    [SerializeField]
    private UIScrollView scrollView;
    [SerializeField]
    private UIScrollBar scrollBar;
    [SerializeField]
    private float scrollPosition;

    /// <summary>
    /// Reuses the stored guild and passes this page as the originating page.
    /// </summary>
    public override void Prepare()
    {
        Prepare(guild, this);
    }

    public void Prepare(Guild guild, Page parentPage)
    {
        SingletonMonoBehaviour<PerformanceService>.Instance.WasteEnergy(this);
        // Destroys rows left from an earlier Prepare before the list is rebuilt.
        if (eventResources != null)
        {
            eventResources.Dispose();
        }
        eventResources = new CompositeDisposable();
        UseBGM(PageBgm.GuildBgm);
        HideHeader();
        UseGuildHeader(false, guild);
        UseGuildSubHeader("メンバー一覧");
        UseBackground("Mypage/GuildCategoryBG_1");
        this.guild = guild;
        this.parentPage = parentPage;
        PreparePart();
        Prepared();
        // With no member list, the page is prepared but is not enabled and no list is built.
        if (guild.Members != null)
        {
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
    }

    private void PreparePart()
    {
        var guildMemberList = transform.Find("GuildMemberList").gameObject;
        // Start point 1000 local units to the right and end point at the origin, both 8 units
        // down, turned into world space.
        AddPart(guildMemberList, transform.TransformPoint(new Vector3(1000, -8f, 0)), transform.TransformPoint(new Vector3(0, -8f, 0)));
    }

    private void PrepareList()
    {
        scrollView = transform.Find("GuildMemberList/Scroll View").GetComponent<UIScrollView>();
        scrollBar = transform.Find("GuildMemberList/Scroll Bar").GetComponent<UIScrollBar>();
        var gridTransform = scrollView.transform.Find("grid");
        // Removes leftover rows at once so that Reposition lays out only the new ones.
        foreach (var drag in gridTransform.GetComponentsInChildren<UIDragScrollView>())
        {
            if (drag != null)
            {
                DestroyImmediate(drag.gameObject);
            }
        }
        var guildMemberListItemPrefab = Resources.Load<GameObject>("Realm/Prefabs/GuildMemberListItem");
        scrollView.gameObject.SetActive(true);
        var guildMemberItemList = new List<GuildMemberListItem>();
        guild.Members.ForEach(member =>
        {
            var guildMemberListItem = guildMemberListItemPrefab.AddChild(gridTransform, Vector3.zero);
            var guildMemberListItemComponent = guildMemberListItem.GetComponent<GuildMemberListItem>();
            guildMemberListItemComponent.Prepare(member, parentPage);
            guildMemberItemList.Add(guildMemberListItemComponent);
        });
        gridTransform.GetComponent<UIGrid>().Reposition();
        scrollView.ResetPosition();
        // Reapplies the saved scroll value (0 to 1) when it is non-zero and the list can scroll.
        if (scrollPosition != 0 && scrollView.shouldMoveVertically)
        {
            scrollView.MovePositionY(scrollPosition);
        }
        // Each row is torn down first so that its click filter ignores taps, and then destroyed.
        var eventResource = Disposable.Create(() =>
        {
            guildMemberItemList.ForEach(i =>
            {
                i.Teardown();
                Destroy(i.gameObject);
            });
        });
        eventResources.Add(eventResource);
    }

    public override void Teardown()
    {
        // Stores 0 when the list cannot scroll, so the next showing starts at the top.
        scrollPosition = scrollView.shouldMoveVertically ? scrollBar.value : 0;
        SlideOutAll().Done(() =>
        {
            eventResources.Dispose();
            eventResources = null;
            Disable();
        });
    }

    protected override void PrepareAssetBundleCore()
    {
        // For each member, queues the leader icon bundle and the title bundle that the rows load.
        guild.Members.ForEach(member =>
        {
            var leaderUnit = member.LeaderUnit;
            ResourceService.Instance.WillFetch(leaderUnit.IconAssetBundlePath);
            ResourceService.Instance.WillFetch(member.Degree.AssetBundlePath);
        });
    }

    void OnDestroy()
    {
        if (eventResources != null)
        {
            eventResources.Dispose();
        }
    }
}
