/*
 * Fills one row of a guild member list and opens that member's player information page when the
 * row is tapped. Prepare can run many times on the same row: the click handler is subscribed only
 * on the first call, and each call replaces the member and the originating page that the handler
 * reads. Teardown clears isActive, and the Where filter then ignores later taps.
 */
using System;
using System.Linq;
using UnityEngine;
using API;
using UniRx;

public class GuildMemberListItem : MonoBehaviour
{
    [SerializeField] private GuildMember member;
    /// <summary>
    /// Guards the one-time transform lookup and click subscription against repeated Prepare calls.
    /// </summary>
    [SerializeField] private bool isPrepared;
    [SerializeField] private bool isActive;
    [SerializeField] private Transform memberTransform;
    [SerializeField] private Transform memberStatusTransform;

    [SerializeField] private Page viaPage;

    private void PrepareCache()
    {
        memberTransform = transform.Find("Member");
        memberStatusTransform = memberTransform.Find("MemberStatus");
    }

    private void PrepareOnce()
    {
        PrepareCache();

        // Reads this.member when the click fires, not when it is subscribed, so a reused row opens
        // the member it shows at that moment.
        memberTransform.GetComponent<UIButton>().OnClickAsObservable().Where(_ => isActive).Subscribe(_ =>
        {
            PrepareGuildDetailPage(this.member.UserId);
        });
    }

    public void Prepare(GuildMember member, Page viaPage)
    {
        if (!isPrepared)
        {
            PrepareOnce();
            isPrepared = true;
        }

        this.member = member;
        this.viaPage = viaPage;

        isActive = true;

        memberStatusTransform.gameObject.SetActive(true);

        var name = this.member.Name;
        // Members with a role other than Normal get it appended, for example
        // "Name(RoleDisplayString)".
        if (member.Role != GuildMemberRole.Normal)
        {
            name = string.Format("{0}({1})", name, this.member.RoleDisplayString);
        }

        memberStatusTransform.Find("Name").GetComponent<UILabel>().text = name;

        memberStatusTransform.Find("Realm/Number").GetComponent<UILabel>().text = Guild.RealmDisplayStringMap[this.member.RealmId];

        memberStatusTransform.Find("Rank/Number").GetComponent<UILabel>().text = this.member.Rank.ToString();

        // Whole days since joining, rounded down: 2.7 days since JoinedAt shows as 2.
        var daysFromThePlayerJoined = Mathf.FloorToInt((float)(TimeTools.NowServerTime - this.member.JoinedAt).TotalDays);
        memberStatusTransform.Find("Day/Number").GetComponent<UILabel>().text = string.Format("{0}日", daysFromThePlayerJoined.ToString());

        var lastLogin = TimeTools.TimeAgoInWords(this.member.LoggedAt);
        memberStatusTransform.Find("Login/Number").GetComponent<UILabel>().text = lastLogin;

        // Both amounts are formatted with NumberWithDelimiter and shown with a unit suffix.
        memberStatusTransform.Find("DegreeOfContribution/Number").GetComponent<UILabel>().text = string.Format("{0}ゼル", this.member.InvestmentAmount.NumberWithDelimiter());
        memberStatusTransform.Find("ContributionPt/Number").GetComponent<UILabel>().text = string.Format("{0}pt", this.member.ContributionAmount.NumberWithDelimiter());

        var leaderUnit = this.member.LeaderUnit;
        var unitListItemTransform = memberTransform.Find("UnitListItem");
        var iconTransform = unitListItemTransform.Find("icon");
        // Expects the leader's icon bundle to be loaded already; the list page queues it before it
        // builds the rows.
        iconTransform.GetComponent<UI2DSprite>().sprite2D = ResourceService.Instance.LoadSprite(leaderUnit.IconPath);
        var longTapDetailComponent = unitListItemTransform.GetComponent<LongTapDetailComponent>();
        longTapDetailComponent.Prepare(leaderUnit);
        var levelLabel = unitListItemTransform.Find("label").GetComponent<UILabel>();
        levelLabel.text = leaderUnit.LevelText;
        var awakeLabel = unitListItemTransform.Find("Awake").GetComponent<UILabel>();
        Unit.SetAwakeLabel(leaderUnit, awakeLabel);

        var playerTitleItem = memberTransform.FindComponent<PlayerTitleItem>("PlayerTitleItem");
        playerTitleItem.Prepare(this.member.Degree);
    }

    public void Teardown()
    {
        isActive = false;
    }

    /// <summary>
    /// Requests the member's full player detail and opens the player information page once it
    /// arrives.
    /// </summary>
    private void PrepareGuildDetailPage(string userId)
    {
        var request = new PlayerDetailRequest();
        request.Id = userId;
        Requester.StartWith(request).Done(res =>
        {
            // Hides the guild detail button when the list was reached from a guild detail page.
            var isShowGuildDetailButton = !(viaPage is GuildDetailPage);

            var player = new PlayerDetail(res as PlayerDetailResponse);
            Page.GoToNextPage<PlayerInformationPage>("OtherMenu/Prefabs/Friend", "PlayerInformationPanel").Subscribe(page => page.Prepare(player, isShowGuildDetailButton));
        });
    }
}
