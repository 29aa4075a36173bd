/*
 * Builds one row of the guild authority list for a single member. The row shows the member's
 * status, leader unit and title, and wires three action buttons: ban, change master, and grant or
 * revoke sub-master. Two local closures hold the row's changing state. updateItemView redraws the
 * name and the sub-master button from member.Role. changeButtonEnabled decides which buttons the
 * viewing player may use, from that player's role and the guild's sub-master count. Ban and master
 * change reload the whole page from the server response, while the sub-master toggle only updates
 * this row and notifies the parent page.
 */
using System;
using UniRx;
using UnityEngine;

public class AuthorityManagementListItem : MonoBehaviour
{
    /// <summary>
    /// Set in Prepare; ReloadPage and the sub-master callback use it after Prepare returns.
    /// </summary>
    private AuthorityManagementListPage parentPage;

    public void Prepare(AuthorityManagementListPage parentPage, GuildMember member)
    {
        this.parentPage = parentPage;

        var itemTransform = transform.Find("Member");

        var memberStatusTransform = itemTransform.Find("MemberStatus");
        var name = member.Name;
        var nameLabel = memberStatusTransform.Find("Name").GetComponent<UILabel>();
        memberStatusTransform.Find("Rank/Number").GetComponent<UILabel>().text = member.Rank.ToString();
        // Days since joining, rounded down: joined 3.7 days before server time gives
        // FloorToInt(3.7) = 3, shown as "3日".
        var age = Mathf.FloorToInt((float)(TimeTools.NowServerTime - member.JoinedAt).TotalDays);
        memberStatusTransform.Find("Day/Number").GetComponent<UILabel>().text = String.Format("{0}日", age.ToString());
        var lastLogin = TimeTools.TimeAgoInWords(member.LoggedAt);
        memberStatusTransform.Find("Login/Number").GetComponent<UILabel>().text = lastLogin;

        var leaderUnit = member.LeaderUnit;
        var unitListItemTransform = itemTransform.Find("UnitListItem");
        var iconSprite = unitListItemTransform.Find("icon").GetComponent<UI2DSprite>();
        iconSprite.sprite2D = ResourceService.Instance.LoadSprite(leaderUnit.IconPath);
        var longTapDetailComponent = unitListItemTransform.GetComponent<LongTapDetailComponent>();
        longTapDetailComponent.Prepare(leaderUnit, false);
        var levelLabel = unitListItemTransform.Find("label").GetComponent<UILabel>();
        levelLabel.text = leaderUnit.LevelText;
        var awakeLabel = unitListItemTransform.Find("Awake").GetComponent<UILabel>();
        Unit.SetAwakeLabel(leaderUnit, awakeLabel);

        //--称号アイテム
        var playerTitleItem = itemTransform.FindComponent<PlayerTitleItem>("PlayerTitleItem");
        playerTitleItem.Prepare(member.Degree);

        var banButton = itemTransform.Find("Button1").GetComponent<UIButton>();
        var changeMasterButton = itemTransform.Find("Button2").GetComponent<UIButton>();
        var grantSubMasterButton = itemTransform.Find("Button3").GetComponent<UIButton>();
        var grantSubMasterButtonLabel = grantSubMasterButton.transform.Find("Label")
            .GetComponent<UILabel>();

        // Reads member.Role each time it runs, so calling it again after the role changes
        // refreshes the name suffix and the red/green sub-master button.
        Action updateItemView = () =>
        {
            if (member.Role != GuildMemberRole.Normal)
            {
                // Non-normal roles get the role text in brackets after the name, e.g.
                // "Name(role)".
                nameLabel.text = String.Format("{0}({1})", name, member.RoleDisplayString);
            }
            else
            {
                nameLabel.text = name;
            }
            if (member.Role == GuildMemberRole.SubMaster)
            {
                grantSubMasterButton.normalSprite = "buttonRed";
                grantSubMasterButtonLabel.text = "サブマス解任";

            }
            else
            {
                grantSubMasterButton.normalSprite = "buttonGreen";
                grantSubMasterButtonLabel.text = "サブマス任命";
            }
        };

        // self is captured once, but its Role is read on every call at 73, so a later change to
        // the viewer's role takes effect the next time the buttons are re-evaluated.
        var self = UserService.Instance.PlayerAsGuildMember;
        var isSelfItem = self.UserId == member.UserId;
        Action<bool> changeButtonEnabled = immediate =>
        {
            var selfRole = self.Role;
            // A normal viewer, or the viewer's own row, gets all three buttons disabled.
            if (selfRole == GuildMemberRole.Normal || isSelfItem)
            {
                banButton.SetEnabled(false, immediate);
                changeMasterButton.SetEnabled(false, immediate);
                grantSubMasterButton.SetEnabled(false, immediate);
            }
            else if (selfRole == GuildMemberRole.SubMaster)
            {
                banButton.SetEnabled(false, immediate);
                changeMasterButton.SetEnabled(false, immediate);
                grantSubMasterButton.SetEnabled(false, immediate);
            }
            else
            {
                banButton.SetEnabled(true, immediate);
                changeMasterButton.SetEnabled(true, immediate);
                // Revoking an existing sub-master is always allowed; granting depends on capacity
                // at 97.
                if (member.Role == GuildMemberRole.SubMaster)
                {
                    grantSubMasterButton.SetEnabled(true, immediate);
                }
                else
                {
                    var guild = UserService.Instance.Guild;
                    // If SubMastersCount equals SUB_MASTER_CAPACITY, granting is disabled until a
                    // slot frees up.
                    grantSubMasterButton.SetEnabled(guild.SubMastersCount < Guild.SUB_MASTER_CAPACITY, immediate);
                }
            }
        };
        // The first evaluation passes true for the immediate flag; re-evaluations from the
        // subscription at 160 pass false.
        changeButtonEnabled(true);

        updateItemView();

        banButton.SetOnClick(() =>
        {
            Popup.Instance.Confirm(String.Format("{0}を\n追放しますか？", member.Name)).Done(() =>
            {
                var requester = new API.Requester();
                var request = new API.GuildBanMemberRequest();
                request.UserId = member.UserId;
                requester.Add(request).Done(res =>
                {
                    var response = res as API.GuildBanMemberResponse;
                    ReloadPage(response.Guild, response.Members);
                });

                requester.Start();
            });
        });

        changeMasterButton.SetOnClick(() =>
        {
            Popup.Instance.Confirm(String.Format("{0}と\nギルドマスターを交代しますか？", member.Name)).Done(() =>
            {
                var requester = new API.Requester();
                var request = new API.GuildChangeMasterRequest();
                request.UserId = member.UserId;
                requester.Add(request).Done(res =>
                {
                    var response = res as API.GuildChangeMasterResponse;
                    ReloadPage(response.Guild, response.Members);
                });

                requester.Start();
            });
        });

        grantSubMasterButton.SetOnClick(() =>
        {
            var request = new API.GuildGrantSubMasterRequest();
            // The request is built before the confirmation, so the grant-or-revoke choice comes
            // from the role at click time: a sub-master gets Grant = false.
            request.Grant = member.Role != GuildMemberRole.SubMaster;
            request.UserId = member.UserId;

            var actionDescrption = request.Grant ? "サブマスターに任命" : "サブマスターから解任";
            Popup.Instance.Confirm(String.Format("{0}を\n{1}しますか？", member.Name, actionDescrption)).Done(() =>
            {
                var requester = new API.Requester();
                // Unlike ban and master change, this path does not reload the page. It writes the
                // new role locally, redraws this row, and then tells the parent page.
                requester.Add(request).Done(res =>
                {
                    // A revoke always sets the role to Normal.
                    member.Role = request.Grant ? GuildMemberRole.SubMaster : GuildMemberRole.Normal;
                    updateItemView();
                    this.parentPage.OnUpdateListItem();
                });

                requester.Start();
            });
        });

        // Every row subscribes, so any update signal from the parent re-runs the enable rules.
        // DisposeWhenTeardown ties the subscription to the parent page.
        this.parentPage.OnUpdateListItemAsObservable().Subscribe(_ =>
        {
            changeButtonEnabled(false);
        }).DisposeWhenTeardown(this.parentPage);
    }

    /// <summary>
    /// Writes the returned guild and member list into the shared UserService guild before the
    /// parent rebuilds, so the rebuilt rows read the updated data.
    /// </summary>
    private void ReloadPage(API.GuildResponse guildResponse, System.Collections.Generic.List<API.GuildMemberResponse> memberResponseList) {
        var guild = UserService.Instance.Guild;
        guild.FromGuildResponse(guildResponse);
        guild.UpdateGuildMembers(memberResponseList);
        parentPage.Reload();
    }
}
