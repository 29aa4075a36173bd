/*
 * Drives the guild home page for a player who belongs to a guild. PrepareOnce registers fetch,
 * prepare and teardown callbacks. Each prepare checks membership, then enables the overlay and
 * installation objects and wires the category button, battle button and badge polling. It also
 * switches camera order and background, and may play a one-time battle result effect.
 * Subscriptions made per prepare go into eventResources, which teardown disposes. The tap handlers
 * mostly repeat one membership guard, then open a facility popup, move to another page or leave
 * the guild.
 */
using System;
using UniRx;
using UnityEngine;

public class GuildCategoryPage : ObservablePage {
    readonly string GUILDBATTLE_VICTORY_PREFAB_PATH = "GuildBattle/Prefabs/GuildBattleVictory";
    readonly string GUILDBATTLE_DEFEAT_PREFAB_PATH = "GuildBattle/Prefabs/GuildBattleDefeat";
    readonly string GUILDBATTLE_DRAW_PREFAB_PATH = "GuildBattle/Prefabs/GuildBattleDraw";
    /// <summary>
    /// Holds the subscriptions made during one prepare; it is created in the prepare callback and
    /// disposed and cleared in teardown.
    /// </summary>
    CompositeDisposable eventResources;
    /// <summary>
    /// Tracks whether the category menu is open; every button click flips it, and only
    /// CloseCategory resets it.
    /// </summary>
    bool isOpenedCategory = false;
    /// <summary>
    /// Cached by PrepareCategory; CloseCategory reads it to reach the button's UIPlayTween.
    /// </summary>
    Transform categoryButtonTransform;
    /// <summary>
    /// These three fields are filled lazily by the badge properties below.
    /// </summary>
    CommonBadgeComponent memberBadge;
    CommonBadgeComponent scoutBadge;
    CommonBadgeComponent guildMenuBadge;

    /// <summary>
    /// The log hook from PrepareLog is subscribed before the main prepare callback below.
    /// </summary>
    protected override void PrepareOnce() {
        OnWillFetchResourceAsObservable().Subscribe(_ => WillFetchResource());

        UseBGM(PageBgm.GuildBgm);
        HideHeader();
        UseGuildHeader();
        HideSubFooter();

        // Parts and the log hook are set up outside the membership check, so the log is prepared
        // even when the player has no guild.
        PreparePart();
        PrepareLog();

        OnPrepareAsObservable().Subscribe(_ => {
            // Without guild membership a message is shown and, once it is dismissed, guild
            // selection opens; none of the per-prepare setup below runs and eventResources is left
            // as it was.
            if (SingletonMonoBehaviour<UserService>.Instance.PlayerAsGuildMember == null) {
                Popup.Instance.Message(string.Format("ギルドに所属していません")).Done(() => {
                    PrepareGuildSelectPage();
                });
                return;
            }
            // A fresh container on each prepare; PrepareCategory and PrepareBadge add to it, so
            // they must come after this line.
            eventResources = new CompositeDisposable();
            PrepareOverlay();
            PrepareInstallation();
            PrepareCategory();
            PrepareGuildBattle();
            PrepareBadge();

            // Puts 3D cameras first in UICamera.list while this page is shown; teardown restores
            // 2D-first order.
            Prefer3DCamera();
            PrepareBackground();
            PrepareGuildBattleResultEffect();
        });

        // Undoes prepare: hides the overlay and installation, reverses an open category menu and
        // hides the guild background. It then disposes the click and badge-timer subscriptions and
        // restores 2D-first camera order.
        OnTeardownAsObservable().Subscribe(_ => {
            TeardownOverlay();
            TeardownInstallation();
            CloseCategory();
            Page.manager.HideGuildBackground();

            if(eventResources != null) {
                eventResources.Dispose();
                eventResources = null;
            }

            Prefer2DCamera();
        });

        IndividualTutorialData.CheckPrefsAndShowStill(IndividualTutorialData.HashKey.RealmTutorial8, TutorialMessageId.RealmTutorial8);
    }

    void PrepareCategory() {
        categoryButtonTransform = transform.Find("GuildCategory/Category/Button");
        UIButton button = categoryButtonTransform.GetComponent<UIButton>();
        // A click only flips isOpenedCategory; the subscription ends when eventResources is
        // disposed.
        button.OnClickAsObservable().Subscribe(_ => {
            ToggleCategory();
        }).AddTo(eventResources);
    }

    void PrepareOverlay() {
        GameObject overlay = transform.Find("GuildCategory/Category/ButtonTween/Overlay").gameObject;
        overlay.SetActive(true);
    }

    void TeardownOverlay() {
        GameObject overlay = transform.Find("GuildCategory/Category/ButtonTween/Overlay").gameObject;
        overlay.SetActive(false);
    }

    void PrepareInstallation() {
        GameObject installationObject = transform.Find("GuildCategory/Installation").gameObject;
        installationObject.SetActive(true);
    }

    void TeardownInstallation() {
        GameObject installationObject = transform.Find("GuildCategory/Installation").gameObject;
        installationObject.SetActive(false);
    }

    void PreparePart() {
        Transform guildCategoryTransform = transform.Find("GuildCategory");
        Transform categoryTransform = guildCategoryTransform.Find("Category");
        Transform logTransform = guildCategoryTransform.Find("Log");

        // Each part gets two page-local points converted to world space; the Log part stays 160
        // units below the Category part in both (-910 vs -750, -420 vs -260).
        AddPart(categoryTransform.gameObject, transform.TransformPoint(new Vector3(0, -750f)), transform.TransformPoint(new Vector3(0, -260f)));
        AddPart(logTransform.gameObject, transform.TransformPoint(new Vector3(0, -910f)), transform.TransformPoint(new Vector3(0, -420f)));
    }

    void PrepareBackground() {
        UseBackground("MyPage/GuildCategoryBG");
        // A null argument is passed here, whereas the detail page passes the guild it shows.
        Page.manager.ShowGuildBackground(null);
    }

    void PrepareLog() {
        Transform logTransform = transform.Find("GuildCategory/Log");

        // A new container is made on every prepare and is tied to the page's slide-out through
        // DisposeWhenSlideOutAll, so the log's subscriptions are released apart from
        // eventResources.
        OnPrepareAsObservable().Subscribe(_ => {
            CompositeDisposable logEventResources = new CompositeDisposable();
            logEventResources.DisposeWhenSlideOutAll(this);

            Page.manager.PrepareLog(logTransform, logEventResources);
        });
    }

    void PrepareGuildBattle() {
        Transform button = transform.Find("GuildCategory/GuildBattle/Button");
        // The battle button is shown only while GetNowGuildBattleField returns a field, and it is
        // prepared with that field.
        GuildBattleField status = SingletonMonoBehaviour<UserService>.Instance.Guild.GetNowGuildBattleField();
        if (status == null) {
            button.gameObject.SetActive(false);
        } else {
            button.gameObject.SetActive(true);
            button.GetComponent<GuildBattleButton>().Prepare(status);
        }
    }

    /// <summary>
    /// Fills the comment panel from the current guild's memo and the four facility levels; with the
    /// format used, a facility at level 3 reads as its display name followed by "Lv.3".
    /// </summary>
    public void OnGuildMenuTap() {
        Transform guildCommentTransform = transform.Find("GuildCategory/Category/ButtonTween/CommentTween/GuildComment");

        guildCommentTransform.Find("Comment").GetComponent<UILabel>().text = SingletonMonoBehaviour<UserService>.Instance.Guild.Memo;
        Transform levelTransform = guildCommentTransform.Find("Level");

        levelTransform.Find("StrongBoxLevel").GetComponent<UILabel>().text = string.Format("{0}Lv.{1}", GuildFacility.DisplayStringMap[GuildFacility.Type.StrongBox], SingletonMonoBehaviour<UserService>.Instance.Guild.FacilityMap[GuildFacility.Type.StrongBox].CurrentLevel);
        levelTransform.Find("DiningRoomLevel").GetComponent<UILabel>().text = string.Format("{0}Lv.{1}", GuildFacility.DisplayStringMap[GuildFacility.Type.DiningRoom], SingletonMonoBehaviour<UserService>.Instance.Guild.FacilityMap[GuildFacility.Type.DiningRoom].CurrentLevel);
        levelTransform.Find("BlacksmithLevel").GetComponent<UILabel>().text = string.Format("{0}Lv.{1}", GuildFacility.DisplayStringMap[GuildFacility.Type.Blacksmith], SingletonMonoBehaviour<UserService>.Instance.Guild.FacilityMap[GuildFacility.Type.Blacksmith].CurrentLevel);
        levelTransform.Find("TrainingRoomLevel").GetComponent<UILabel>().text = string.Format("{0}Lv.{1}", GuildFacility.DisplayStringMap[GuildFacility.Type.TrainingRoom], SingletonMonoBehaviour<UserService>.Instance.Guild.FacilityMap[GuildFacility.Type.TrainingRoom].CurrentLevel);
    }

    public void OnTrainingRoomTap() {
        PrepareFacilityPopup(GuildFacility.Type.TrainingRoom);
    }
    public void OnBlacksmithTap() {
        PrepareFacilityPopup(GuildFacility.Type.Blacksmith);
    }
    public void OnDiningRoomTap() {
        PrepareFacilityPopup(GuildFacility.Type.DiningRoom);
    }
    public void OnStrongBoxTap() {
        PrepareFacilityPopup(GuildFacility.Type.StrongBox);
    }

    /// <summary>
    /// All four facility tap handlers route here, opening the shared popup with the current guild's
    /// entry for that type.
    /// </summary>
    void PrepareFacilityPopup(GuildFacility.Type type) {
        GuildInstallationPopup.Instance.Open(SingletonMonoBehaviour<UserService>.Instance.Guild.FacilityMap[type]);
    }

    public void OnTitleTap() {
    }
    /// <summary>
    /// The same membership guard as the prepare callback, checked again at tap time.
    /// </summary>
    public void OnScoutTap() {
        if (SingletonMonoBehaviour<UserService>.Instance.PlayerAsGuildMember == null) {
            Popup.Instance.Message(string.Format("ギルドに所属していません")).Done(() => {
                PrepareGuildSelectPage();
            });
            return;
        }
        GoToNextPage<ScoutPage>("Realm/Prefabs", "ScoutPanel").Subscribe(page => {
            page.Prepare();
        });
    }
    public void OnMemberTap() {
        if (SingletonMonoBehaviour<UserService>.Instance.PlayerAsGuildMember == null) {
            Popup.Instance.Message(string.Format("ギルドに所属していません")).Done(() => {
                PrepareGuildSelectPage();
            });
            return;
        }
        Guild guild = SingletonMonoBehaviour<UserService>.Instance.Guild;
        // Members are fetched first; only then is the current page pushed onto the stack and torn
        // down, and the member list panel is built directly and given this page.
        guild.FetchGuildMembers().Done(() => {
            Page.stack.Push(Page.current);
            Page.current.Teardown();
            Page.Anchor anchor = new Anchor(0, -68, 0, 0);
            Transform page = Page.PreparePrefab("Realm/Prefabs", "GuildMemberListPanel", Page.manager.L2Object, anchor, false);
            GuildMemberListPage guildMemberListPage = page.GetComponent<GuildMemberListPage>();
            guildMemberListPage.Prepare(guild, this);
        });
    }
    public void OnArtTap() {
    }
    public void OnSettingTap() {
        if (SingletonMonoBehaviour<UserService>.Instance.PlayerAsGuildMember == null) {
            Popup.Instance.Message(string.Format("ギルドに所属していません")).Done(() => {
                PrepareGuildSelectPage();
            });
            return;
        }
        GoToNextPage<GuildSettingPage>("Realm/Prefabs", "GuildSettingPanel").Subscribe(page => {
            page.Prepare();
        });
    }
    public void OnDropoutTap() {
        if (SingletonMonoBehaviour<UserService>.Instance.PlayerAsGuildMember == null) {
            Popup.Instance.Message(string.Format("ギルドに所属していません")).Done(() => {
                PrepareGuildSelectPage();
            });
            return;
        }
        // Leaving needs confirmation; the success and failure handlers are attached before Start
        // is called on the requester.
        Popup.Instance.Confirm("ギルドを脱退しますか?").Done(() => {
            API.Requester requester = new API.Requester();
            requester.Add(new API.GuildMemberDropoutRequest()).Done(res => {
                Popup.Instance.Message("ギルドを脱退しました").Done(() => {
                    // User state is updated from the response only after the success message is
                    // dismissed, and then guild selection opens.
                    SingletonMonoBehaviour<UserService>.Instance.UpdateFromResponse((res as API.GuildMemberDropoutResponse).Updates);
                    SingletonMonoBehaviour<UserService>.Instance.UserTopicMap.Remove(1);
                    PrepareGuildSelectPage();
                });
            }).Fail(res => {
                API.ErrorResponse error = (API.ErrorResponse)res;
                // Only error code 1002 leads to guild selection; any other failure leaves this
                // page in place.
                if (error.Code == 1002) {
                    PrepareGuildSelectPage();
                }
            });
            requester.Start();
        });
    }

    public void OnGuildBattleTap() {
        if (SingletonMonoBehaviour<UserService>.Instance.PlayerAsGuildMember == null) {
            Popup.Instance.Message(string.Format("ギルドに所属していません")).Done(() => {
                PrepareGuildSelectPage();
            });
            return;
        }
        // An open category menu is closed before leaving, so its tween and overlay are reversed.
        CloseCategory();
        Anchor anchor = new Anchor(0, -68, 0, 0);
        GoToNextPage<GuildBattleMenuPage>("Realm/Prefabs", "GuildBattleMenuPanel", Page.manager.L2Object, anchor, false).Subscribe(page => {
            page.Prepare();
        });
    }

    public void OnGoGuildBattleTap() {
    }
    
    void PrepareGuildBattleResultEffect() {
        // Acts only when a battle result exists and has not been played; the sound plays for any
        // such result, but a prefab is shown only for Win, Lose or Draw.
        if (SingletonMonoBehaviour<UserService>.Instance.Guild.GuildBattleResult != null && SingletonMonoBehaviour<UserService>.Instance.Guild.GuildBattleResult.IsPlay == false) {
            SoundEffect.PlaySE(SingletonMonoBehaviour<AudioService>.Instance, SoundEffect.Key.GuildBattleResult);
            switch (SingletonMonoBehaviour<UserService>.Instance.Guild.GuildBattleResult.Result) {
            case GuildBattleHistoryResult.Win:
                GuildBattleResult(GUILDBATTLE_VICTORY_PREFAB_PATH);
                break;
            case GuildBattleHistoryResult.Lose:
                GuildBattleResult(GUILDBATTLE_DEFEAT_PREFAB_PATH);
                break;
            case GuildBattleHistoryResult.Draw:
                GuildBattleResult(GUILDBATTLE_DRAW_PREFAB_PATH);
                break;
            }
        }
    }

    /// <summary>
    /// Loads the prefab from Resources, attaches it under the scene object L5, and tears it down
    /// after three seconds, marking the result played. The timer is tied to this component, so
    /// destroying the page earlier cancels it and IsPlay stays false, letting the effect play on a
    /// later prepare.
    /// </summary>
    void GuildBattleResult(string path) {
        GameObject prefab = Resources.Load<GameObject>(path);
        GameObject parent = GameObject.Find("L5");
        GameObject bg = NGUITools.AddChild(parent, prefab);
        GuildBattleResultEffect resultEffect = bg.GetComponent<GuildBattleResultEffect>();
        
        resultEffect.Prepare(SingletonMonoBehaviour<UserService>.Instance.Guild.GuildBattleResult);
        Observable.Timer(TimeSpan.FromSeconds(3)).Subscribe(_ => {
            resultEffect.Teardown();
            SingletonMonoBehaviour<UserService>.Instance.Guild.GuildBattleResult.IsPlay = true;
        }).AddTo(this);
    }

    public void PrepareGuildSelectPage() {
        // The stored guild is cleared before the page manager switches to guild selection.
        SingletonMonoBehaviour<UserService>.Instance.Guild = null;
        Page.manager.PrepareGuildSelectPage();
    }

    /// <summary>
    /// Only flips the flag; nothing here plays a tween.
    /// </summary>
    private void ToggleCategory() {
        isOpenedCategory = !isOpenedCategory;
    }
    /// <summary>
    /// Does nothing while closed; otherwise it plays the button tween in reverse and the overlay
    /// alpha tween, then marks the menu closed.
    /// </summary>
    private void CloseCategory() {
        if (isOpenedCategory) {
            UIPlayTween playTween = categoryButtonTransform.GetComponent<UIPlayTween>();
            playTween.Play(false);
            Transform overlayTransform = transform.Find("GuildCategory/Category/ButtonTween/Overlay");
            overlayTransform.GetComponent<TweenAlpha>().Play();
            isOpenedCategory = false;
        }
    }

    void WillFetchResource() {
    }

    /// <summary>
    /// World_3D and UI_3D event types count as 3D; every other type counts as 2D.
    /// </summary>
    static bool Is3DCamera(UICamera uiCamera) {
        switch (uiCamera.eventType) {
        case UICamera.EventType.World_3D:
        case UICamera.EventType.UI_3D:
            return true;
        default:
            return false;
        }
    }

    /// <summary>
    /// Comparer for UICamera.list: the preferred kind sorts first, and within one kind a higher
    /// depth sorts earlier. With prefer3d true, a 3D camera at depth 1 against a 2D camera at depth
    /// 5 returns -1, so the 3D one is first. Two 3D cameras at depths 2 and 5 return 1, so depth 5
    /// is first.
    /// </summary>
    static int SortFunction(bool prefer3d, UICamera a, UICamera b) {
        bool a3dCamera = Is3DCamera(a);
        bool b3dCamera = Is3DCamera(b);
        if (a3dCamera && !b3dCamera) {
            return prefer3d ? -1 : 1;
        }
        if (!a3dCamera && b3dCamera) {
            return prefer3d ? 1 : -1;
        }
        if (a.cachedCamera.depth < b.cachedCamera.depth) {
            return 1;
        }
        if (a.cachedCamera.depth > b.cachedCamera.depth) {
            return -1;
        }
        return 0;
    }

    static void Prefer3DCamera() {
        UICamera.list.Sort((UICamera a, UICamera b) => {
            return SortFunction(true, a, b);
        });
    }

    static void Prefer2DCamera() {
        UICamera.list.Sort((UICamera a, UICamera b) => {
            return SortFunction(false, a, b);
        });
    }

    private void PrepareBadge() {
        UpdateBadge();
        
        // Badges are refreshed at once, then every Page.BADGE_STATUS_CHECK_SPAN seconds until
        // eventResources is disposed.
        Observable.Interval(TimeSpan.FromSeconds(Page.BADGE_STATUS_CHECK_SPAN))
            .Subscribe(_ => {
                UpdateBadge();
            }).AddTo(eventResources);
    }
    
    /// <summary>
    /// The scout badge is forced off for members whose IsNormal is true; otherwise it follows
    /// IsNewGuildScout.
    /// </summary>
    private void UpdateBadge() {
        MemberBadge.Count = SingletonMonoBehaviour<UserService>.Instance.Badge.NewGuildMemberCount;
        if (SingletonMonoBehaviour<UserService>.Instance.PlayerAsGuildMember.IsNormal) {
            ScoutBadge.SetActive(false);
        } else {
            ScoutBadge.SetActive(SingletonMonoBehaviour<UserService>.Instance.Badge.IsNewGuildScout);   
        }
        GuildMenuBadge.SetActive(SingletonMonoBehaviour<UserService>.Instance.Badge.IsNewGuild);
    }

    /// <summary>
    /// On first read this finds the badge object under the scene object L2 and adds a new
    /// CommonBadgeComponent to it; the field caches it for later reads.
    /// </summary>
    public CommonBadgeComponent MemberBadge {
        get {
            return memberBadge ?? (memberBadge = GameObject.Find("L2").transform.Find("GuildCategoryPanel/GuildCategory/Category/ButtonTween/MemberTween/Member/CommonBadge").gameObject.AddComponent<CommonBadgeComponent>());
        }
    }

    /// <summary>
    /// Same lazy lookup as MemberBadge, for the scout button's badge.
    /// </summary>
    public CommonBadgeComponent ScoutBadge {
        get {
            return scoutBadge ?? (scoutBadge = GameObject.Find("L2").transform.Find("GuildCategoryPanel/GuildCategory/Category/ButtonTween/ScoutTween/Scout/CommonBadge").gameObject.AddComponent<CommonBadgeComponent>());
        }
    }

    /// <summary>
    /// Same lazy lookup, for the badge on the category button itself.
    /// </summary>
    public CommonBadgeComponent GuildMenuBadge {
        get {
            return guildMenuBadge ?? (guildMenuBadge = GameObject.Find("L2").transform.Find("GuildCategoryPanel/GuildCategory/Category/Button/CommonBadge").gameObject.AddComponent<CommonBadgeComponent>());
        }
    }

    /// <summary>
    /// Teardown nulls eventResources after disposing it, so this disposes something only when the
    /// page is destroyed without a teardown.
    /// </summary>
    void OnDestroy() {
        if(eventResources != null) {
            eventResources.Dispose();
        }
    }
}
