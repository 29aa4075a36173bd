/*
 * Shows one player's profile page: identity, guild, leader and helper units, title and comment,
 * plus friend and guild-scout actions that depend on how that player relates to the viewer. The
 * page is created or re-prepared with a PlayerDetail. A one-time setup caches transforms and
 * subscribes a prepare handler, which fills the right and bottom panels at once and fills the
 * portrait, units and title only after the resource service finishes fetching. Friend actions
 * confirm with a popup, send the request, refetch the player's detail, sync the local friend list
 * and re-prepare the current page. OnPause and OnResume keep a stack of shown details so the same
 * page instance can go back to an earlier player.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using Promises;
using UniRx;

public class PlayerInformationPage : ObservablePage
{
    protected PlayerInformation player;
    protected PlayerDetail detail;

    protected bool isShowGuildDetailButton;
    protected UnityEngine.Transform rightCategoryTransform;
    protected UnityEngine.Transform bottomCategoryTransform;
    protected UnityEngine.Transform userDetailTransform;
    protected UnityEngine.Transform friendDetailTransform;
    protected UnityEngine.Transform characterTransform;
    protected UnityEngine.Transform nameTextLabelTransform;
    protected UnityEngine.Transform messageTextLabelTransform;
    protected UnityEngine.Transform okButtonTransform;
    protected UnityEngine.Transform noButtonTransform;
    protected UnityEngine.Transform applyButtonTransform;
    protected UnityEngine.Transform scoutButtonTransform;
    protected UnityEngine.Transform leaderUnitTransform;
    protected UnityEngine.Transform helperUnitTransform;
    protected UnityEngine.Transform degreeBgTransform;
    protected UIButton degreeButton;

    /// <summary>
    /// Holds PageInformationStack entries pushed in OnPause and popped in OnResume; Prepare resets
    /// it to null only while the page is not yet prepared, so a fresh page starts with no history.
    /// </summary>
    protected System.Collections.Stack pageInformationStack;

    /// <summary>
    /// Click handlers for the favorite, delete and apply buttons; PrepareFriendButtons resets them
    /// to no-ops and then assigns only the ones that fit the current friend state.
    /// </summary>
    protected System.Action okOnClick;
    protected System.Action noOnClick;
    protected System.Action applyOnClick;

    /// <summary>
    /// Set once the name and message edit popups exist, so re-preparing the page neither creates
    /// them nor subscribes to them a second time.
    /// </summary>
    private bool isEditPopupPrepared;

    /// <summary>
    /// Snapshot of what the page showed, saved when another page covers it and restored when it
    /// comes back.
    /// </summary>
    private class PageInformationStack {
        public PlayerDetail detail;
        public bool isShowGuildDetailButton;

        public PageInformationStack(PlayerDetail detail, bool isShowGuildDetailButton) {
            this.detail = detail;
            this.isShowGuildDetailButton = isShowGuildDetailButton;
        }
    }

    /// <summary>
    /// Invoked with the refetched detail after a friend action; both callbacks are cleared on
    /// teardown.
    /// </summary>
    public System.Action<PlayerDetail> PlayerDetailUpdateCallback { get; set; }
    public System.Action ScoutCallback { get; set; }

    /// <summary>
    /// Builds the page from its prefab and only stores the detail; the prepare handler set up in
    /// PrepareOnce reads these fields later.
    /// </summary>
    public static PlayerInformationPage Create(PlayerDetail detail, bool isShowGuildDetailButton)
    {
        var page = Page.PreparePagePrefab<PlayerInformationPage>("OtherMenu/Prefabs/Friend", "PlayerInformationPanel");
        page.player = detail.PlayerInformation;
        page.detail = detail;
        page.isShowGuildDetailButton = isShowGuildDetailButton;
        return page;
    }

    public void Prepare(User user) {
        Prepare(new PlayerDetail(user), true);
    }

    /// <summary>
    /// Points the page at another player and runs the prepare pipeline again; when IsUser is set,
    /// the prepare handler swaps this detail for the viewer's own data.
    /// </summary>
    public void Prepare(PlayerDetail detail, bool isShowGuildDetailButton) {
        if (! this.IsPrepared) {
            pageInformationStack = null;
        }

        this.player = detail.PlayerInformation;
        this.detail = detail;
        this.isShowGuildDetailButton = isShowGuildDetailButton;
        this.Prepare();
    }

    /// <summary>
    /// Runs once per instance; the transforms must be cached before PreparePart and before any
    /// prepare handler uses them.
    /// </summary>
    protected override void PrepareOnce() {
        PrepareTransformCache();
        PreparePart();

        OnPrepareAsObservable().Subscribe(_ => {
            UseSubHeader("プレイヤー情報");
            UseBackground("MyPage/Common");

            // On the viewer's own profile, the detail is rebuilt from the cached User instead of
            // using the one passed in.
            if (detail.IsUser) {
                var playerDetail = new PlayerDetail(SingletonMonoBehaviour<UserService>.Instance.Player);
                this.player = playerDetail.PlayerInformation;
                this.detail = playerDetail;
            }

            // Asset paths are registered here before PrepareFetchResourses calls Fetch; the two
            // panels filled after it need no fetched assets and are set without waiting.
            WillFetchResource();
            PrepareFetchResourses();
            PrepareRightCategory();
            PrepareBottomCategory();
        });

        PrepareTeardown();
    }

    /// <summary>
    /// Each part gets two world points made from local offsets, and the first is always farther out
    /// on one axis: the character goes from x -1000 to -152, the bottom panel from y -820 to -286
    /// and the right panel from x 1000 to 140.
    /// </summary>
    protected void PreparePart() {
        AddPart(characterTransform.gameObject, transform.TransformPoint(new UnityEngine.Vector3(-1000f, 12f, 0f)), transform.TransformPoint(new UnityEngine.Vector3(-152f, 12f, 0f)));
        AddPart(bottomCategoryTransform.gameObject, transform.TransformPoint(new UnityEngine.Vector3(0f, -820f, 0f)), transform.TransformPoint(new UnityEngine.Vector3(0f, -286f, 0f)));
        AddPart(rightCategoryTransform.gameObject, transform.TransformPoint(new UnityEngine.Vector3(1000f, 112f, 0f)), transform.TransformPoint(new UnityEngine.Vector3(140f, 112f, 0f)));
    }

    protected void PrepareTransformCache() {
        characterTransform = transform.Find("PlayerInformation/Character");
        rightCategoryTransform = transform.Find("PlayerInformation/RightCategory");
        bottomCategoryTransform = transform.Find("PlayerInformation/BottomCategory");
        nameTextLabelTransform = rightCategoryTransform.Find("UserDetail/Name/Button/Text/Label");
        messageTextLabelTransform = bottomCategoryTransform.Find("Comment/Button/Text/Label");

        userDetailTransform = rightCategoryTransform.Find("UserDetail");
        friendDetailTransform = rightCategoryTransform.Find("FriendDetail");

        var buttons = bottomCategoryTransform.Find("FriendButton");
        okButtonTransform     = buttons.Find("Favorite");
        noButtonTransform     = buttons.Find("Delete");
        applyButtonTransform  = buttons.Find("Apply");
        scoutButtonTransform  = buttons.Find("Scout");

        leaderUnitTransform   = rightCategoryTransform.Find("UnitDetail/LeaderUnit");
        helperUnitTransform   = rightCategoryTransform.Find("UnitDetail/HelperUnit");

        // The degree is a button only on the viewer's own profile; for other players only its
        // background is cached and degreeButton stays null, which PrepareCharacter checks before
        // wiring a click.
        if (detail.IsUser) {
            var degreeTransform   = userDetailTransform.Find("Degree/Button");
            degreeButton       = degreeTransform.GetComponent<UIButton>();
            degreeBgTransform  = degreeTransform.Find("BG");
        }
        else {
            degreeBgTransform  = friendDetailTransform.Find("Degree/BG");
        }
    }

    protected void PrepareRightCategory() {
        // Picks the user or friend variant of the detail panel; both variants are hidden below and
        // only the chosen one is shown, so switching players flips which one is visible.
        var detail = this.detail.IsUser ? userDetailTransform : friendDetailTransform;
        var idLabel           = detail.Find("ID/Number").GetComponent<UILabel>();
        var rankLabel         = detail.Find("Rank/Number").GetComponent<UILabel>();
        var realmLabel        = detail.Find("Realm/Text").GetComponent<UILabel>();
        UILabel userNameLabel = null;
        UILabel friendNameLabel = null;
        if (this.detail.IsUser) {
            userNameLabel = detail.Find("Name/Button/Text/Label").GetComponent<UILabel>();
            userNameLabel.text = player.Name;
        }
        else {
            friendNameLabel = detail.Find("Name/Text").GetComponent<UILabel>();
            friendNameLabel.text = player.Name;
        }
        var friendLoginLabel  = friendDetailTransform.Find("Login/Number").GetComponent<UILabel>();

        var guildDetail       = rightCategoryTransform.Find("GuildDetail");
        var guildNameLabel    = guildDetail.Find("Name/Text").GetComponent<UILabel>();
        var guildRankLabel    = guildDetail.Find("GuildRank/Number").GetComponent<UILabel>();

        // Show
        userDetailTransform.gameObject.SetActive(false);
        friendDetailTransform.gameObject.SetActive(false);
        detail.gameObject.SetActive(true);

        // Set Values
        idLabel.text   = this.player.Number;
        rankLabel.text = this.player.Rank.ToString();
        realmLabel.text = Guild.RealmDisplayStringMap[this.player.Realm];

        if (! this.detail.IsUser) {
            // The last login time is shown only for other players, because the viewer's own
            // profile uses the user panel instead.
            friendLoginLabel.text = TimeTools.TimeAgoInWords(this.player.LoggedAt);
        }

        // Players without a guild show placeholder dashes for both guild name and guild rank.
        string guildName = "--";
        string guildRank = "--";
        if (this.player.BelongsToGuild) {
            guildName = this.player.GuildName;
            guildRank = this.player.GuildRankName;
        }
        guildNameLabel.text = guildName;
        guildRankLabel.text = guildRank;
    }

    protected void PrepareBottomCategory() {
        PrepareComment();
        PrepareFriendButtons();
        PrepareScoutButton();
    }

    /// <summary>
    /// The viewer sees the comment as a button that leads to the message edit popup, while other
    /// players see a plain label; both show the same message text.
    /// </summary>
    protected void PrepareComment() {
        var commentTransform = bottomCategoryTransform.Find("Comment");
        var commentButtonTransform = commentTransform.Find("Button");
        var messageLabelTransform  = commentTransform.Find("Message");

        if (detail.IsUser) {
            commentButtonTransform.gameObject.SetActive(true);
            messageLabelTransform.gameObject.SetActive(false);
            var messageLabel = commentButtonTransform.Find("Text/Label").GetComponent<UILabel>();
            messageLabel.text = player.Message;
        }
        else {
            var messageLabel  = commentTransform.Find("Message").GetComponent<UILabel>();
            commentButtonTransform.gameObject.SetActive(false);
            messageLabelTransform.gameObject.SetActive(true);
            messageLabel.text = player.Message;
        }
    }

    /// <summary>
    /// Fetch completes the paths registered by the WillFetch calls, and only then are the portrait,
    /// unit icons and title sprite loaded.
    /// </summary>
    protected void PrepareFetchResourses() {
        SingletonMonoBehaviour<ResourceService>.Instance.Fetch().Done(() => {
            PrepareCharacter();
            PrepareDegree();
        });
    }

    protected void PrepareCharacter() {
        var portraitSprite = characterTransform.GetComponent<UnityEngine.SpriteRenderer>();
        var leaderUnit     = leaderUnitTransform.GetComponent<UnitListItem>();
        var helperUnit     = helperUnitTransform.GetComponent<UnitListItem>();
        // Unit items are selectable, and their clicks open the leader or helper edit list, only on
        // the viewer's own profile; the handlers check IsUser again at click time, so a page later
        // pointed at another player ignores the clicks.
        leaderUnit.IsSelectable = detail.IsUser;
        helperUnit.IsSelectable = detail.IsUser;
        var leaderUnitButton = leaderUnitTransform.GetComponent<UIButton>();
        var helperUnitButton = helperUnitTransform.GetComponent<UIButton>();
        leaderUnitButton.SetOnClick(() => {
            if (detail.IsUser) {
                ChangeablePage.ChangeEditListPageByAction(UnitListPage.Action.LEADER_EDIT);
            }
        });
        helperUnitButton.SetOnClick(() => {
            if (detail.IsUser) {
                ChangeablePage.ChangeEditListPageByAction(UnitListPage.Action.HELPER_EDIT);
            }
        });
        if (detail.IsUser && degreeButton != null) {
            degreeButton.SetOnClick(() => {
                OnClickDegreeButton();
            });
        }


        // The portrait uses the leader unit's cut-in image; this path and both icon paths were
        // registered in WillFetchResource.
        portraitSprite.sprite    = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite(player.LeaderUnit.CutinPath);
        leaderUnit.Prepare(player.LeaderUnit);
        helperUnit.Prepare(player.HelperUnit);

        leaderUnit.iconSprite.sprite2D = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite(player.LeaderUnit.IconPath);
        helperUnit.iconSprite.sprite2D = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite(player.HelperUnit.IconPath);

        // hide badges
        leaderUnit.newBadge.SetActive(false);
        helperUnit.newBadge.SetActive(false);
        leaderUnit.favoriteIconTransform.gameObject.SetActive(false);
        helperUnit.favoriteIconTransform.gameObject.SetActive(false);

        // name and message editable
        var nameButton = userDetailTransform.Find("Name/Button/Text").GetComponent<UIButton>();
        var messageButton = bottomCategoryTransform.Find("Comment/Button/Text").GetComponent<UIButton>();
        var nameLabel = userDetailTransform.Find("Name/Button/Text/Label").GetComponent<UILabel>();
        var messageLabel = bottomCategoryTransform.Find("Comment/Button/Text/Label").GetComponent<UILabel>();

        // Reads this.player when it runs, so after an edit popup closes the labels show whatever
        // player the page holds at that moment.
        System.Action updateLabel = () => {
            nameLabel.text    = this.player.Name;
            messageLabel.text = this.player.Message;
        };

        // Wires a button to open its popup with the current player and to refresh the labels once
        // that popup tears down.
        System.Action<UIButton, PlayerInformationPopupBase> prepareButtonPopup = (button, popup) => {
            button
                .OnClickAsObservable()
                .Subscribe(_ => {
                    popup.Open(player);
                });

            popup
                .OnTeardownAsObservable()
                .Subscribe(_ => {
                    updateLabel();
                });
        };

        // Everything above runs on each prepare, but the popups below are built once per page
        // instance; repeating this would add one more open subscription and one more refresh
        // subscription to each button.
        if (isEditPopupPrepared) {
            return;
        }
        isEditPopupPrepared = true;

        var nameEditPopup = PopupComponent.PreparePopupPrefab<PlayerInformationNamePopup>("Common/Prefabs", "PlayerNameEditPopup");
        var messageEditPopup = PopupComponent.PreparePopupPrefab<PlayerInformationMessagePopup>("Common/Prefabs", "PlayerMessageEditPopup");
        prepareButtonPopup(nameButton, nameEditPopup);
        prepareButtonPopup(messageButton, messageEditPopup);
    }

    /// <summary>
    /// All three friend buttons start hidden with no-op handlers, so nothing is left over from a
    /// previous player. For another player exactly one branch then applies: a friend gets delete
    /// (remove), an applicant gets accept and reject, an applied player gets withdraw, and anyone
    /// else gets apply. On the viewer's own profile all three stay hidden.
    /// </summary>
    void PrepareFriendButtons() {
        okButtonTransform.Find("Background").GetComponent<UISprite>().spriteName = "buttonGreen";
        noButtonTransform.Find("Background").GetComponent<UISprite>().spriteName = "buttonRed";
        applyButtonTransform.Find("Background").GetComponent<UISprite>().spriteName = "buttonGreen";

        okButtonTransform.gameObject.SetActive(false);
        noButtonTransform.gameObject.SetActive(false);
        applyButtonTransform.gameObject.SetActive(false);

        okOnClick = () => {
            // do nothing
        };
        noOnClick = () => {
            // do nothing
        };
        applyOnClick = () => {
            // do nothing
        };

        if (! detail.IsUser) {
            if (detail.IsFriend) {
                noButtonTransform.Find("Label").GetComponent<UILabel>().text = "フレンドを解除";
                noButtonTransform.gameObject.SetActive(true);
                noOnClick = OnRemoveClick;
            } else if (detail.IsApplicant) {
                okButtonTransform.Find("Label").GetComponent<UILabel>().text = "申請を承認する";
                okButtonTransform.gameObject.SetActive(true);
                okOnClick = OnAcceptClick;

                noButtonTransform.Find("Label").GetComponent<UILabel>().text = "申請を拒否する";
                noButtonTransform.gameObject.SetActive(true);
                noOnClick = OnRejectClick;
            } else if (detail.IsApplied) {
                noButtonTransform.Find("Label").GetComponent<UILabel>().text = "申請を取り消す";
                noButtonTransform.gameObject.SetActive(true);
                noOnClick = OnWithdrawClick;
            } else {
                applyButtonTransform.Find("Label").GetComponent<UILabel>().text = "フレンド申請";
                applyButtonTransform.gameObject.SetActive(true);
                applyOnClick = OnApplyClick;
            }
        }

        var okButton    = okButtonTransform.GetComponent<UIButton>();
        okButton.SetOnClick(okOnClick);
        var noButton    = noButtonTransform.GetComponent<UIButton>();
        noButton.SetOnClick(noOnClick);
        var applyButton = applyButtonTransform.GetComponent<UIButton>();
        applyButton.SetOnClick(applyOnClick);
        var scoutButton = scoutButtonTransform.GetComponent<UIButton>();
        // The scout button is wired on every prepare; PrepareScoutButton decides its visibility,
        // label and enabled state.
        scoutButton.SetOnClick(OnScoutClick);
    }

    /// <summary>
    /// Without isShowGuildDetailButton the button is hidden. Otherwise the guild-view label takes
    /// precedence. A waiting-scout player who is already scouted gets a disabled button whose
    /// visibility is left unchanged, one not yet scouted gets an enabled button shown only if
    /// CanScout, and every other player gets no button.
    /// </summary>
    void PrepareScoutButton() {
        if (isShowGuildDetailButton) {
            // いずれかのギルドに所属していて、所属しているギルドとは異なるギルドの場合は、スカウト待ちページが表示されてても、ギルド情報ボタンを優先する
            if (detail.PlayerInformation.BelongsToGuild && (SingletonMonoBehaviour<UserService>.Instance.Guild == null ||
                (SingletonMonoBehaviour<UserService>.Instance.Guild.Id != detail.PlayerInformation.GuildId))) {
                scoutButtonTransform.gameObject.SetActive(true);
                scoutButtonTransform.Find("Label").GetComponent<UILabel>().text = "ギルドを見る";
            } else if (detail.IsWaitingScout) {
                var scoutButtonLabel = scoutButtonTransform.Find("Label").GetComponent<UILabel>();
                if (detail.IsScouted) {
                    scoutButtonTransform.GetComponent<UIButton>().isEnabled = false;
                    scoutButtonLabel.text = "スカウト済";
                } else {
                    scoutButtonTransform.GetComponent<UIButton>().isEnabled = true;
                    scoutButtonLabel.text = "スカウトする";
                    scoutButtonTransform.gameObject.SetActive(detail.CanScout);
                }
            } else {
                scoutButtonTransform.gameObject.SetActive(false);

            }
        } else {
            scoutButtonTransform.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Saves the shown detail before another page covers this one; the stack is created the first
    /// time the page is paused.
    /// </summary>
    protected override void OnPause() {
        base.OnPause();

        if (pageInformationStack == null) {
            pageInformationStack = new System.Collections.Stack();
        }
        pageInformationStack.Push(new PageInformationStack(this.detail, isShowGuildDetailButton));
    }

    /// <summary>
    /// Restores the detail saved by the matching OnPause, so the fields again describe the earlier
    /// player by the time base.OnResume runs.
    /// </summary>
    protected override void OnResume() {
        if (pageInformationStack != null) {
            var recover = pageInformationStack.Pop() as PageInformationStack;
            if (recover != null) {
                this.player = recover.detail.PlayerInformation;
                this.detail = recover.detail;
                this.isShowGuildDetailButton = recover.isShowGuildDetailButton;
            }
        }
        base.OnResume();
    }

    /// <summary>
    /// Each friend action has the same shape: a confirm popup naming the player, then, once the
    /// popup resolves through Done, RequestAndReload with that action's string.
    /// </summary>
    void OnAcceptClick() {
        string message = string.Format("{0}さんを\nフレンドに登録しますか？", this.player.Name);
        Popup.Instance.Open(message).Done(() => {
            OnExecuteAcceptClick();
        });
    }

    void OnExecuteAcceptClick() {
        RequestAndReload("accept");
    }

    void OnRejectClick() {
        string message = string.Format("{0}さんの申請を\n本当に削除しますか？", this.player.Name);
        Popup.Instance.Open(message).Done(() => {
            OnExecuteRejectClick();
        });
    }

    void OnExecuteRejectClick() {
        RequestAndReload("reject");
    }

    void OnRemoveClick() {
        string message = string.Format("{0}さんを\n本当にフレンドを解除しますか？", this.player.Name);
        Popup.Instance.Open(message).Done(() => {
            OnExecuteRemoveClick();
        });
    }

    void OnExecuteRemoveClick() {
        RequestAndReload("remove");
    }

    public void OnApplyClick() {
        string message = string.Format("{0}さんに\nフレンド申請しますか？", this.player.Name);
        Popup.Instance.Open(message).Done(() => {
            OnExecuteApplyClick();
        });
    }

    public void OnExecuteApplyClick() {
        RequestAndReload("apply");
    }

    public void OnWithdrawClick() {
        string message = string.Format("{0}さんへの\nフレンド申請を取り消しますか？", this.player.Name);
        Popup.Instance.Open(message).Done(() => {
            OnExecuteWithdrawClick();
        });
    }

    public void OnExecuteWithdrawClick() {
        RequestAndReload("withdraw");
    }
    
    /// <summary>
    /// The same button either opens the player's guild, when they belong to one, by fetching the
    /// guild detail and going to the guild detail page, or asks for confirmation and then scouts
    /// the player.
    /// </summary>
    public void OnScoutClick() {
        if (detail.PlayerInformation.BelongsToGuild) {
            API.GuildDetailRequest request = new API.GuildDetailRequest();
            request.Id = detail.PlayerInformation.GuildId;
            API.Requester.StartWith(request).Done(res => {
                API.GuildDetailResponse response = res as API.GuildDetailResponse;
                Guild guildDetail = new Guild(response.Guild);
                Page.GoToNextPage<GuildDetailPage>("Realm/Prefabs", "GuildDetailPanel").Subscribe(page => {
                    page.Prepare(guildDetail);
                });
            });
        } else {
            string message = string.Format("{0}を\nスカウトしますか？", this.player.Name);
            Popup.Instance.Confirm(message).Done(() => {
                OnExecuteScoutClick();
            });
        }
    }
    
    /// <summary>
    /// Player.Number is parsed with int.Parse, so a non-numeric number throws FormatException
    /// before any request is sent. On success the button is hidden at once, the caller is notified,
    /// and the current page is prepared again.
    /// </summary>
    public void OnExecuteScoutClick() {
        API.GuildScoutRequest request = new API.GuildScoutRequest();
        request.Number = int.Parse(this.player.Number);
        API.Requester.StartWith(request).Done(res => {
            scoutButtonTransform.gameObject.SetActive(false);
            if (ScoutCallback != null) {
                ScoutCallback();
            }
            Page.current.Prepare();
        });
    }


    /// <summary>
    /// Always runs the refetch whether the friend request succeeds or fails, so the page follows
    /// the server's state either way; the Done handler is added before Start is called.
    /// </summary>
    void RequestAndReload(string action) {
        UpdateFriendsRequester.RequestSingleFriend(this.player.Id, action).Always(() => {
            API.Requester requester = new API.Requester();
            API.PlayerDetailRequest request = new API.PlayerDetailRequest();
            request.Id = this.player.Id;
            requester.Add(request).Done(res => {
                OnPlayerDetailUpdate((API.PlayerDetailResponse)res);
            });
            requester.Start();
        });
    }

    void OnPlayerDetailUpdate(API.PlayerDetailResponse response) {
        this.detail = new PlayerDetail(response);
        // Syncs the local friend list only when it disagrees with the server. After accept,
        // IsFriend is true and no friend has this Id, so one is added; after remove, IsFriend is
        // false while an entry exists, so every entry with this Id is removed. When the list
        // already agrees it is left alone, so no duplicate is added.
        if (this.detail.IsFriend != SingletonMonoBehaviour<UserService>.Instance.Friends.Any(friend => friend.Id == this.player.Id)) {
            if (this.detail.IsFriend) {
                var friend = new Friend(response.PlayerInformation);
                SingletonMonoBehaviour<UserService>.Instance.Friends.Add(friend);
            } else {
                SingletonMonoBehaviour<UserService>.Instance.Friends.RemoveAll(friend => friend.Id == this.player.Id);
            }
        }

        if (PlayerDetailUpdateCallback != null) {
            PlayerDetailUpdateCallback(detail);
        }

        Page.current.Prepare();
    }

    /// <summary>
    /// Clearing both callbacks on teardown stops a closed page from calling back into whoever
    /// opened it.
    /// </summary>
    void PrepareTeardown() {
        this.OnTeardownAsObservable().Subscribe(unit => {
            PlayerDetailUpdateCallback = null;
            ScoutCallback = null;
        });
    }

    /// <summary>
    /// After a new title is picked, its sprite bundle is registered and fetched, and then the title
    /// icon and name are redrawn.
    /// </summary>
    void UpdateDegree() {
        SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(player.Degree.AssetBundleFilePath());
        SingletonMonoBehaviour<ResourceService>.Instance.Fetch().Done(() => {
            PrepareDegree();
        });
    }

    /// <summary>
    /// Reads this.player.Degree, so it shows the title of whichever player the page holds when it
    /// is called.
    /// </summary>
    void PrepareDegree() {
        var iconSprite = degreeBgTransform.FindComponent<UI2DSprite>("Icon");
        var label      = degreeBgTransform.FindComponent<UILabel>("Text");
        iconSprite.sprite2D = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite(this.player.Degree.AssetBundleFilePath());
        label.text = this.player.Degree.Name;
    }

    /// <summary>
    /// The title list popup calls back into UpdateDegree; Prepare is called on the popup after Open
    /// returns it.
    /// </summary>
    void OnClickDegreeButton() {
        var popup = PlayerTitleListPopup.Open(() => {
            UpdateDegree();
        });
        popup.Prepare();
    }

    /// <summary>
    /// Registers the portrait, both unit icons and the title bundle; PrepareFetchResourses must run
    /// after this so its Fetch includes them.
    /// </summary>
    void WillFetchResource() {
        SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(player.LeaderUnit.CutinPath);
        SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(player.LeaderUnit.IconPath);
        SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(player.HelperUnit.IconPath);
        SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(player.Degree.AssetBundlePath);
    }
}
