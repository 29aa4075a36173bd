/*
 * Shows the guild search form and opens a guild list page with either recommended guilds or the
 * results of a filtered search. Both search handlers send one request through a Requester, turn
 * the response into Guild objects and pass them to PrepareGuildListPage. That method pushes the
 * current page onto the page stack, tears this page down and prepares the list page with the
 * matching mode.
 */
using System;
using System.Collections.Generic;
using UniLinq;
using API;
using UnityEngine;

public class GuildSearchPage : Page
{
    /// <summary>
    /// Fixed rank value sent with every filtered search, since the rank filter is hidden.
    /// </summary>
    private static readonly int SEARCH_GUILD_RANK_C = 4;

    public override void Prepare()
    {
        SingletonMonoBehaviour<PerformanceService>.Instance.WasteEnergy(this);
        UseSubFooter();
        UseSubHeader("ギルド");
        // Hides the rank filter (Filter1), so the user never picks a rank.
        DisableGuildRank();
        Enable();
        PreparePart();
        Prepared();
        SlideInAll().Done(() =>
        {
            SingletonMonoBehaviour<PerformanceService>.Instance.RestituteEnergy(this);
        });
    }

    public override void Teardown()
    {
        SlideOutAll().Done(() =>
        {
            Disable();
        });
    }

    private void DisableGuildRank()
    {
        var searchTransform = transform.Find("GuildSearch/Search");
        var guildRank = searchTransform.Find("Filter1");
        guildRank.gameObject.SetActive(false);
    }

    private void PreparePart()
    {
        var guildSearch = transform.Find("GuildSearch").gameObject;
        AddPart(guildSearch, transform.TransformPoint(new Vector3(1000, 0, 0)), transform.TransformPoint(new Vector3(0, 0, 0)));
    }

    public void OnSearchRecommendedGuildTap()
    {
        var requester = new Requester();
        var request = new SearchRecommendedGuildsRequest();
        // The result callback is attached before Start sends the request.
        requester.Add(request).Done(res =>
        {
            var guildResponseList = (res as SearchRecommendedGuildsResponse).Guilds;
            var guilds = guildResponseList.Select(guild => new Guild(guild)).ToList();
            PrepareGuildListPage(guilds, GuildListPage.Action.RECOMMENDED_SEARCH);
        });
        requester.Start();
    }

    public void OnSearchGuildTap()
    {
        var requester = new Requester();
        var request = new SearchGuildsRequest();
        var guildSearch = transform.Find("GuildSearch/Search");
        var nameInput = guildSearch.Find("Name").GetComponentInChildren<UIInput>();
        // Turns a popup's selected text into its position in items; a value not found in items
        // gives -1.
        Func<UIPopupList, int> selectedIndex = popupList => popupList.items.IndexOf(popupList.value);
        var realmPopupList = guildSearch.Find("Filter2").GetComponentInChildren<UIPopupList>();
        var playStylePopupList = guildSearch.Find("Filter3").GetComponentInChildren<UIPopupList>();
        var needAuthPopupList = guildSearch.Find("Filter4").GetComponentInChildren<UIPopupList>();
        request.Name = nameInput.value;
        request.Rank = SEARCH_GUILD_RANK_C;
        request.Realm = selectedIndex(realmPopupList);
        request.PlayStyle = selectedIndex(playStylePopupList);
        request.NeedAuth = selectedIndex(needAuthPopupList);
        requester.Add(request).Done(res =>
        {
            var guildResponseList = (res as SearchGuildsResponse).Guilds;
            var guilds = guildResponseList.Select(guild => new Guild(guild)).ToList();
            PrepareGuildListPage(guilds, GuildListPage.Action.SEARCH);
        });
        requester.Start();
    }

    public void PrepareGuildListPage(List<Guild> guilds, GuildListPage.Action mode)
    {
        // The current page is pushed before Teardown, so it can be taken back from the stack.
        Page.stack.Push(Page.current);
        Teardown();
        var anchor = new Anchor(0, 193, 0, -193);
        var guildListPagePrefab = Page.PreparePrefab("Realm/Prefabs", "GuildListPanel", Page.manager.L2Object, anchor, false);
        var guildListPage = guildListPagePrefab.GetComponent<GuildListPage>();
        // The list page gets the same title this page shows in its header.
        guildListPage.Prepare(guilds, "ギルド", mode);
    }
}
