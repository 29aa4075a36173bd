/*
 * Fills one row of pending guild join applications and wires its buttons. Button1 and Button2 both
 * ask for confirmation and then send the application's decision: Button1 rejects and Button2
 * approves. On success the row's parent page removes the application and rebuilds the whole list.
 * Tapping the row itself opens the applicant's player information page with the guild detail
 * button hidden.
 */
using System;
using UnityEngine;
using API;
using UniRx;

public class GuildParticipationApplicationListItem : MonoBehaviour
{
    public void Prepare(GuildParticipationApplicationListPage parentPage, SubscriptionInformation subscription)
    {
        var guildParticipationApplicationTransform = transform.Find("GuildParticipationApplication");
        var statusTransform = guildParticipationApplicationTransform.Find("Status");
        var player = subscription.Player;
        statusTransform.Find("Name").GetComponent<UILabel>().text = player.Name;
        statusTransform.Find("Rank/Number").GetComponent<UILabel>().text = player.Rank.ToString();
        statusTransform.Find("ActionPlan/Text").GetComponent<UILabel>().text = Guild.PlayStyleDisplayStringMap[player.PlayStyle];
        var lastLogin = TimeTools.TimeAgoInWords(player.LoggedAt);
        statusTransform.Find("Login/Number").GetComponent<UILabel>().text = lastLogin;
        var leaderUnit = player.LeaderUnit;
        var unitListItem = guildParticipationApplicationTransform.Find("UnitListItem");
        var iconTransform = unitListItem.Find("icon");
        iconTransform.GetComponent<UI2DSprite>().sprite2D = ResourceService.Instance.LoadSprite(leaderUnit.IconPath);
        var longTapDetailComponent = unitListItem.GetComponent<LongTapDetailComponent>();
        longTapDetailComponent.Prepare(leaderUnit);
        var levelLabel = unitListItem.transform.Find("label").GetComponent<UILabel>();
        levelLabel.text = leaderUnit.LevelText;
        var awakeLabel = unitListItem.Find("Awake").GetComponent<UILabel>();
        Unit.SetAwakeLabel(leaderUnit, awakeLabel);
        var playerTitleItem = guildParticipationApplicationTransform.FindComponent<PlayerTitleItem>("PlayerTitleItem");
        playerTitleItem.Prepare(subscription.Player.Degree);
        var button1 = guildParticipationApplicationTransform.Find("Button1").GetComponent<UIButton>();
        var button2 = guildParticipationApplicationTransform.Find("Button2").GetComponent<UIButton>();
        // Approving is disabled while the player's own guild is full; rejecting stays available.
        button2.SetEnabled(!SingletonMonoBehaviour<UserService>.Instance.Guild.IsFullMember);
        // NGUI color markup: {0} becomes the applicant's name and {1} the approve or reject word.
        var message = "[2d1e0f]{0}の申請を[fa7869]{1}[-]しますか？";
        var confirmationMessageLabel = Page.manager.L5Object.transform.Find("ConfirmationMessagePopUp/PopUp/Text/ConfirmationText").GetComponent<UILabel>();
        // The shared confirmation label's color is saved here so it can be put back after the
        // popup closes.
        var defaultConfirmationMessageLabelColor = confirmationMessageLabel.color;
        var iconButtonTransform = guildParticipationApplicationTransform.GetComponent<UIButton>();
        // Builds one click action per decision; false feeds Button1 (reject) and true feeds
        // Button2 (approve).
        var button1Or2OnClick = new Func<bool, Action>(approval =>
        {
            return () =>
            {
                // The label is white only while this confirmation is showing; Always restores the
                // saved color whether the user confirms or cancels.
                confirmationMessageLabel.color = Color.white;
                Popup.Instance.Confirm(String.Format(message, player.Name, approval ? "承認" : "拒否"))
                .Done(() =>
                {
                    subscription.Consume(approval)
                    .Done(res =>
                    {
                        if (approval)
                        {
                            // Updates the locally cached member count so that the full-guild check
                            // sees the new member.
                            SingletonMonoBehaviour<UserService>.Instance.Guild.MembersCount++;
                        }
                        parentPage.RemoveSubscriptionInfo(subscription);
                        // Reload destroys every row, this one included, and rebuilds from the
                        // shortened list.
                        parentPage.Reload();
                    })
                    .Fail(res =>
                    {
                        var errorResponse = res as ErrorResponse;
                        // Clears the cached guild and sends the player to the guild select page;
                        // other error codes are not handled here.
                        if (errorResponse.Code == 1002) // ギルドから脱退済み
                        {
                            SingletonMonoBehaviour<UserService>.Instance.Guild = null;
                            Page.manager.PrepareGuildSelectPage();
                        }
                    });
                })
                .Always(() =>
                {
                    confirmationMessageLabel.color = defaultConfirmationMessageLabelColor;
                });
            };
        });
        button1.SetOnClick(button1Or2OnClick(false));
        button2.SetOnClick(button1Or2OnClick(true));
        iconButtonTransform.SetOnClick(() =>
        {
            var requestForPlayerDetail = new PlayerDetailRequest();
            requestForPlayerDetail.Id = player.Id;
            Requester.StartWith(requestForPlayerDetail).Done(requestForPlayerDetailResponse =>
            {
                var playerDetail = new PlayerDetail(requestForPlayerDetailResponse as PlayerDetailResponse);
                Page.GoToNextPage<PlayerInformationPage>("OtherMenu/Prefabs/Friend", "PlayerInformationPanel")
                .Subscribe(page => page.Prepare(playerDetail, false));
            });
        });
    }
}
