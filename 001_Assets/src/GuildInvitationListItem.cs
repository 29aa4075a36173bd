/*
 * Fills one invitation row from the invitation's guild and wires its three buttons. The first
 * button opens the guild detail page with the invitation attached. The second button declines and
 * the third accepts, each after a confirm dialog; the result either joins the guild or reloads the
 * parent list without this row.
 */
using System;
using UnityEngine;
using UniRx;

public class GuildInvitationListItem : MonoBehaviour
{
  public void Prepare(GuildInvitationListPageBase parentPage, GuildInvitationInformation invitation)
  {
    Guild guild = invitation.Guild;

    transform.Find("Accedence/Text").GetComponent<UILabel>().text = guild.NeedAuthDisplayString;
    transform.Find("GuildName").GetComponent<UILabel>().text = guild.Name;
    transform.Find("MasterName/Name").GetComponent<UILabel>().text = guild.Master.Name;
    transform.Find("ActionPlan/Text").GetComponent<UILabel>().text = guild.PlayStyleDisplayString;
    transform.Find("Member/Number").GetComponent<UILabel>().text = string.Format("{0}/{1}", guild.MembersCount, Guild.CAPACITY);
    transform.Find("BG/Emblem").GetComponent<UI2DSprite>().sprite2D = GuildListItem.RealmEmblemSprite(guild.RealmId);

    Unit masterUnit = guild.Master.LeaderUnit;

    Transform unitListItem = transform.Find("UnitListItem");
    unitListItem.Find("icon").GetComponent<UI2DSprite>().sprite2D = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite(masterUnit.IconPath);
    LongTapDetailComponent longTapDetailComponent = unitListItem.GetComponent<LongTapDetailComponent>();
    longTapDetailComponent.Prepare(masterUnit);

    UILabel levelLabel = unitListItem.Find("label").GetComponent<UILabel>();
    levelLabel.text = masterUnit.LevelText;

    UILabel awakeLabel = unitListItem.Find("Awake").GetComponent<UILabel>();
    Unit.SetAwakeLabel(masterUnit, awakeLabel);

    UIButton button1 = transform.Find("Button1").GetComponent<UIButton>();
    UIButton button2 = transform.Find("Button2").GetComponent<UIButton>();
    UIButton button3 = transform.Find("Button3").GetComponent<UIButton>();

    // Accepting is disabled while the user already belongs to a guild.
    button3.SetEnabled(!SingletonMonoBehaviour<UserService>.Instance.BelongsToGuild);

    // ギルド詳細ページへのボタン
    button1.SetOnClick(() =>
    {
      API.GuildDetailRequest request = new API.GuildDetailRequest();
      request.Id = guild.Id;

      API.Requester.StartWith(request)
        .Done(res =>
        {
          Guild guildDetail = new Guild((res as API.GuildDetailResponse).Guild);

          // The invitation is attached to the fetched detail so the detail page has it.
          guildDetail.Invitation = invitation;

          Page.GoToNextPage<GuildDetailPage>("Realm/Prefabs", "GuildDetailPanel")
            .Subscribe(page => page.Prepare(guildDetail));
        });
    });

    // Builds the handler for either answer. approval picks the confirm text and what happens after
    // Consume replies.
    Func<bool, Action> CreatePutAction = (approval) =>
    {
      return () =>
      {
        string popupMessage = approval ? "ギルドに加入しますか?" : "拒否しますか?";
        Popup.Instance.Confirm(popupMessage)
          .Done(() =>
            {
              invitation.Consume(approval)
                .Done(res =>
                  {
                    bool result = (res as API.GuildScoutConsumeResponse).Result;

                    // A successful acceptance sets the user's guild and opens the guild category
                    // page.
                    if (approval && result)
                    {
                      SingletonMonoBehaviour<UserService>.Instance.Guild = invitation.Guild;
                      Page.manager.PrepareGuildCategoryPage();
                    }
                    else if (!result)
                    {
                      string message = "既に無効になっています";
                      Popup.Instance.Alert(message)
                        .Done(() =>
                          {
                            parentPage.RealodWithout(invitation);
                          });
                    }
                    else
                    {
                      parentPage.RealodWithout(invitation);
                    }
                  });
            });
      };
    };

    button2.SetOnClick(CreatePutAction(false));
    button3.SetOnClick(CreatePutAction(true));
  }
}
