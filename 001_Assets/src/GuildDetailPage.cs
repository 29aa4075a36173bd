/*
 * Shows one guild's details: its memo and facility levels, a member list button, and an entry
 * button whose label and action depend on invitation, pending application and approval state.
 * Prepare stores the guild and sets header and background. After the asset step it enables the
 * page, builds the contents and slides them in. Per-prepare cleanup lives in eventResources, which
 * Teardown disposes before sliding out.
 */
using System;
using UniRx;
using UnityEngine;

public class GuildDetailPage : Page {
    Guild guild;
    /// <summary>
    /// Disposing it hides the installation object through the disposable added in
    /// PrepareInstallation.
    /// </summary>
    CompositeDisposable eventResources;

    /// <summary>
    /// Prepares again with the guild stored by the last Prepare(guild) call.
    /// </summary>
    public override void Prepare() {
        Prepare(guild);
    }

    public void Prepare(Guild guild) {
        // Paired with RestituteEnergy, which runs only after the slide-in finishes.
        SingletonMonoBehaviour<PerformanceService>.Instance.WasteEnergy(this);
        // Disposing the previous container first keeps repeated prepares from stacking cleanup
        // actions.
        if (eventResources != null) {
            eventResources.Dispose();
        }
        eventResources = new CompositeDisposable();

        this.guild = guild;

        UseBGM(PageBgm.GuildBgm);
        HideHeader();
        UseGuildHeader(false, guild);
        PrepareBackground();

        PrepareAssetBundle().Done(() => {
            Enable();
            PrepareInstallation();    
            PrepareButton();
            PrepareComment();
            PreparePart();

            Prepared();
            SlideInAll().Done(() => {
                 SingletonMonoBehaviour<PerformanceService>.Instance.RestituteEnergy(this);
            });
        });
    }

    void PreparePart() {
        Transform guildDetailTransform = transform.Find("GuildDetail");
        Transform buttonTransform = guildDetailTransform.Find("Button");
        Transform commentTransform = guildDetailTransform.Find("Comment");

        AddPart(buttonTransform.gameObject, transform.TransformPoint(new Vector3(0, -650, 0)), transform.TransformPoint(new Vector3(0, -324, 0)));
        // The button part moves vertically from y -650 to -324, while the comment part moves
        // horizontally from x 1000 to 0 at y 90.
        AddPart(commentTransform.gameObject, transform.TransformPoint(new Vector3(1000, 90, 0)), transform.TransformPoint(new Vector3(0, 90, 0)));
    }

    void PrepareBackground() {
        UseBackground("Mypage/GuildCategoryBG");
        Page.manager.ShowGuildBackground(guild);
    }

    void PrepareInstallation() {
        GameObject installationObject = transform.Find("GuildDetail/Installation").gameObject;
        installationObject.SetActive(true);
        // Hidden again when eventResources is disposed, in Teardown or in the next Prepare.
        Disposable.Create(() => {
            installationObject.SetActive(false);
        }).AddTo(eventResources);
    }

    void PrepareComment() {
        Transform guildCommentTransform = transform.Find("GuildDetail/Comment/GuildComment");

        guildCommentTransform.Find("Comment").GetComponent<UILabel>().text = guild.Memo;
        Transform levelTransform = guildCommentTransform.Find("Level");

        levelTransform.Find("StrongBoxLevel").GetComponent<UILabel>().text = string.Format("{0}Lv.{1}", GuildFacility.DisplayStringMap[GuildFacility.Type.StrongBox], guild.FacilityMap[GuildFacility.Type.StrongBox].CurrentLevel);
        levelTransform.Find("DiningRoomLevel").GetComponent<UILabel>().text = string.Format("{0}Lv.{1}", GuildFacility.DisplayStringMap[GuildFacility.Type.DiningRoom], guild.FacilityMap[GuildFacility.Type.DiningRoom].CurrentLevel);
        levelTransform.Find("BlacksmithLevel").GetComponent<UILabel>().text = string.Format("{0}Lv.{1}", GuildFacility.DisplayStringMap[GuildFacility.Type.Blacksmith], guild.FacilityMap[GuildFacility.Type.Blacksmith].CurrentLevel);
        levelTransform.Find("TrainingRoomLevel").GetComponent<UILabel>().text = string.Format("{0}Lv.{1}", GuildFacility.DisplayStringMap[GuildFacility.Type.TrainingRoom], guild.FacilityMap[GuildFacility.Type.TrainingRoom].CurrentLevel);
    }

    void PrepareButton() {
        Transform guildDetailTransform = transform.Find("GuildDetail");
        Transform buttonTransform = guildDetailTransform.Find("Button");
        UIButton entryButton = buttonTransform.Find("EntryButton").GetComponent<UIButton>();
        UILabel entryButtonLabel = entryButton.transform.Find("Label").GetComponent<UILabel>();
        UISprite entryButtonSpirte = entryButton.transform.Find("Background").GetComponent<UISprite>();
        UIButton memberListButton = buttonTransform.Find("MemberListButton").GetComponent<UIButton>();

        // Entry is disabled whenever the player already belongs to a guild.
        entryButton.SetEnabled(!SingletonMonoBehaviour<UserService>.Instance.BelongsToGuild, true);
            
        // Chooses the entry look: an invitation gives a green join button and a pending
        // application a red withdraw button. Otherwise the button is green and applies or joins
        // depending on NeedAuth.
        Action updateSubscriptionButton = () => {
            if (guild.IsScout) {
                entryButton.normalSprite = "buttonGreen";
                entryButtonLabel.text = "加入する";
            }
            else if (guild.IsSubscribed) {
                entryButton.normalSprite = "buttonRed";
                entryButtonLabel.text = "申請を取り下げる";
            }
            else {
                entryButton.normalSprite = "buttonGreen";
                if (guild.NeedAuth) {
                    entryButtonLabel.text = "加入申請する";
                }
                else {
                    entryButtonLabel.text = "加入する";
                }
            }
        };

        entryButton.SetOnClick(() => {
            // On a true result this guild becomes the player's and the guild category page opens;
            // on false an alert is shown, the invitation is marked denied and the page goes back.
            if (guild.IsScout) {
                Popup.Instance.Confirm("ギルドに加入しますか?").Done(() => {
                    guild.Invitation.Consume(true).Done(res => {
                        bool result = (res as API.GuildScoutConsumeResponse).Result;
                        if (result) {
                            SingletonMonoBehaviour<UserService>.Instance.Guild = guild;
                            Page.manager.PrepareGuildCategoryPage();
                        } else {
                            string message = "既に無効になっています";
                            Popup.Instance.Alert(message).Done(() => {
                                guild.Invitation.IsDenied = true;
                                Page.GoBackPage();
                            });
                        }
                    });
                });
                return;
            }
            
            // Cancelling and applying with approval refresh the button when the request completes;
            // joining without approval confirms and sends, with no refresh chained.
            if (guild.IsSubscribed) {
                guild.SendCancelSubscription().Done(updateSubscriptionButton);
            }
            else {
                if (guild.NeedAuth) {
                    guild.SendSubscription().Done(updateSubscriptionButton);
                }
                else {
                    Popup.Instance.Confirm("ギルドに加入しますか?").Done(() => {
                        guild.SendSubscriptionWithoutAuth();
                    });
                }
            }
        });

        // Members are fetched before the list page opens, and this page is passed to it.
        memberListButton.SetOnClick(() => {
            guild.FetchGuildMembers().Done(() => {
                Anchor anchor = new Anchor(0, -68, 0, 0);
                GoToNextPage<GuildMemberListPage>("Realm/Prefabs", "GuildMemberListPanel", Page.manager.L2Object, anchor, false).Subscribe(page => {
                    page.Prepare(guild, this);
                });
            });
        });

        // Sets the initial label and sprite.
        updateSubscriptionButton();
    }

    protected override void PrepareAssetBundleCore() {
    }
    
    /// <summary>
    /// Expects eventResources to be set; disposing it hides the installation before the slide-out,
    /// after which the page is disabled.
    /// </summary>
    public override void Teardown() {
        eventResources.Dispose();
        eventResources = null;
        
        TeardownBackground();
        SlideOutAll().Done(() => {
            Disable();
        });
    }

    void TeardownBackground() {
        Page.manager.HideGuildBackground();
    }

    /// <summary>
    /// Disposes leftover cleanup if the page is destroyed while still prepared.
    /// </summary>
    void OnDestroy() {
        if (eventResources != null) {
            eventResources.Dispose();
        }
    }
}
