/*
 * Runs the home screen: it finds the layered scene roots L1 to L5 and their UI children by
 * hierarchy path, and caches each reference on first use. Prepare registers the back-key handler,
 * starts badge polling, fills the button caches, begins loading the home animations and
 * backgrounds, and then rebuilds the page stack according to the parameter type that arrives with
 * the scene. Footer and menu handlers create a page prefab under L2 and pass it to PreparePage,
 * which switches to it as the root page and re-enables the buttons. The button toggles depend on
 * the arrays filled in PrepareCache, so Prepare must run before them. Resource subscriptions go
 * into teardownDisposable, which Teardown clears.
 */
using UnityEngine;


using System;
using System.Collections.Generic;

using UniLinq;
using UniRx;
using Promises;

using GameKit;
using Stopwatch = System.Diagnostics.Stopwatch;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// A scene component that owns the home hierarchy. Other pages reach it through the static
/// Page.manager, which Prepare sets to this instance.
/// </summary>
public class MyPageManager : MonoBehaviour
{
    private Party party;
    /// <summary>
    /// PrepareCache overwrites these button fields from the live footer, header and MyPage
    /// hierarchy, replacing any values set in the Inspector. EnableOtherButtons, DisableAllButtons
    /// and the popup toggles loop over them, so those methods depend on Prepare having run first.
    /// </summary>
    public Transform footerTransform;
    public UIButton[] footerButtons;
    public UIButton menuButton;
    public UIButton[] mypageButtons;
    public UIButton[] popupButtons;
    /// <summary>
    /// Prepare expects a MyPageHeaderManager on this object and calls its Prepare.
    /// </summary>
    public GameObject headerObject;
    /// <summary>
    /// Backing fields for the lazy properties below. Each property fills its field on first access.
    /// </summary>
    private MyPage mypage;
    private GameObject l1Object;
    private GameObject l2Object;
    private GameObject l3Object;
    private GameObject l4Object;
    private GameObject l5Object;
    private Transform presentTransform;
    private Transform missionTransform;
    private Transform startMissionTransform;
    private Transform animationTransform;
    private Transform backgroundCloud;
    private Transform backgroundSky;
    private UIButton noticeButton;
    private UIButton backButton;
    private CommonBadgeComponent gachaBadge;
    private CommonBadgeComponent realmBadge;
    private GameObject questCampaign;
    private GameObject unitCampaign;
    private MyPageSubFooter subFooter;
    private MyPageFunctionFooter functionFooter;

    /// <summary>
    /// Collects the resource-fetch subscriptions from SetEventAnimation and ShowGuildBackground.
    /// Each one is also bound to this gameObject. Teardown calls Clear rather than Dispose, which
    /// disposes the current entries but leaves the container usable for a later Prepare.
    /// </summary>
    private CompositeDisposable teardownDisposable = new CompositeDisposable();

    /// <summary>
    /// Colours for the chat log in PrepareLog. Only r, g and b become an NGUI colour tag, so alpha
    /// is ignored. For example, GUILD_LOG_COLOR (45, 30, 15) becomes "[2D1E0F]".
    /// </summary>
    private static readonly Color32 GUILD_LOG_COLOR = new Color32(45, 30, 15, 255);
    private static readonly Color32 ROOM1_LOG_COLOR = new Color32(235, 85, 85, 255);
    private static readonly Color32 ROOM2_LOG_COLOR = new Color32(25, 135, 225, 255);
    private static readonly Color32 ROOM3_LOG_COLOR = new Color32(95, 185, 15, 255);
    /// <summary>
    /// Seconds between rotations of the log label in PrepareLog.
    /// </summary>
    private static readonly float LOG_UPDATE_INTERVAL = 5.0f;
    public static readonly string AWAKE_ASSET_BUNDLE_PATH = "commons/animation/ss/gacha/awake/kakusei";
    public static readonly string RARITY_ASSET_BUNDLE_PATH = "commons/animation/ss/gacha/awake/awake";
    /// <summary>
    /// Each path is used both as the WillFetch key and as the LoadSprite key in SetEventAnimation.
    /// </summary>
    public static readonly string MYPAGE_CLOUD_BG_NAME = "Sprites/Background/MyPage/MypageCloud";
    public static readonly string MYPAGE_SKY_BG_NAME = "Sprites/Background/MyPage/MypageSky";

    /// <summary>
    /// Looks for a child named "MyPage" under L2. Teardown sets the field to null, so the next
    /// access searches again and finds whatever MyPage instance exists at that time.
    /// </summary>
    public MyPage MyPage
    {
        get
        {
            if (mypage == null)
            {
                // The == null test uses Unity's object equality, so a destroyed cached component
                // also counts as null and triggers a new search.
                mypage = L2Object.transform.FindComponent<MyPage>("MyPage");
            }
            return mypage;
        }
    }
    /// <summary>
    /// GameObject.Find matches active objects only. If L1 is missing or inactive, the property
    /// returns null and retries on the next access. L2 to L5 follow the same pattern.
    /// </summary>
    public GameObject L1Object
    {
        get
        {
            if (l1Object == null)
            {
                l1Object = GameObject.Find("L1");
            }
            return l1Object;
        }
    }
    public GameObject L2Object
    {
        get
        {
            if (l2Object == null)
            {
                l2Object = GameObject.Find("L2");
            }
            return l2Object;
        }
    }
    public GameObject L3Object
    {
        get
        {
            if (l3Object == null)
            {
                l3Object = GameObject.Find("L3");
            }
            return l3Object;
        }
    }
    public GameObject L4Object
    {
        get
        {
            if (l4Object == null)
            {
                l4Object = GameObject.Find("L4");
            }
            return l4Object;
        }
    }
    public GameObject L5Object
    {
        get
        {
            if (l5Object == null)
            {
                l5Object = GameObject.Find("L5");
            }
            return l5Object;
        }
    }

    /// <summary>
    /// These MyPage children are found through GameObject.Find("L1") directly rather than through
    /// L1Object. The lookup still happens only once per cached value.
    /// </summary>
    private Transform PresentTransform
    {
        get
        {
            if (presentTransform == null)
            {
                presentTransform = GameObject.Find("L1").transform.Find("MyPagePanelWrapper/MyPagePanel/MyPage/Present");
            }
            return presentTransform;
        }
    }
    private Transform MissionTransform
    {
        get
        {
            if (missionTransform == null)
            {
                missionTransform = GameObject.Find("L1").transform.Find("MyPagePanelWrapper/MyPagePanel/MyPage/Mission");
            }
            return missionTransform;
        }
    }
    private Transform StartMissionTransform
    {
        get
        {
            if (startMissionTransform == null)
            {
                startMissionTransform = GameObject.Find("L1").transform.Find("MyPagePanelWrapper/MyPagePanel/MyPage/StartMissionButton");
            }
            return startMissionTransform;
        }
    }
    private Transform AnimationTransform
    {
        get
        {
            if (animationTransform == null)
            {
                animationTransform = GameObject.Find("L1").transform.Find("MyPagePanelWrapper/MyPagePanel/MyPage/Anim");
            }
            return animationTransform;
        }
    }

    /// <summary>
    /// Both background parts sit under this component's own HomeBackground child, not under a scene
    /// layer.
    /// </summary>
    private Transform BackgroundCloud
    {
        get
        {
            if (backgroundCloud == null)
            {
                backgroundCloud = this.transform.Find("HomeBackground/MypageCloud");
            }
            return backgroundCloud;
        }
    }
    private Transform BackgroundSky
    {
        get
        {
            if (backgroundSky == null)
            {
                backgroundSky = this.transform.Find("HomeBackground/MypageSky");
            }
            return backgroundSky;
        }
    }

    /// <summary>
    /// The ?? operator does a plain reference test, unlike the == checks above. The button is
    /// therefore looked up only on first access and then kept.
    /// </summary>
    private UIButton NoticeButton
    {
        get
        {
            return noticeButton ?? (noticeButton = GameObject.Find("L1").transform.Find("MyPagePanelWrapper/MyPagePanel/MyPage/NoticeButton").GetComponent<UIButton>());
        }
    }
    private UIButton BackButton
    {
        get
        {
            return backButton ?? (backButton = GameObject.Find("L3").transform.Find("SubFooterPanel/SubFooter/BackButtonAnchor/BackButton").GetComponent<UIButton>());
        }
    }
    /// <summary>
    /// AddMissingComponent attaches a CommonBadgeComponent to the footer badge object when none
    /// exists yet. UpdateBadge then works whether or not the prefab already carried one.
    /// </summary>
    public CommonBadgeComponent GachaBadge
    {
        get
        {
            if (gachaBadge == null)
            {
                gachaBadge = NGUITools.AddMissingComponent<CommonBadgeComponent>(Page.FooterObject.transform.Find("FooterIcon/5_Gacha/CommonBadge").gameObject);
            }
            return gachaBadge;
        }
    }
    public CommonBadgeComponent RealmBadge
    {
        get
        {
            if (realmBadge == null)
            {
                realmBadge = NGUITools.AddMissingComponent<CommonBadgeComponent>(Page.FooterObject.transform.Find("FooterIcon/6_Realm/CommonBadge").gameObject);
            }
            return realmBadge;
        }
    }
    /// <summary>
    /// These two campaign markers are plain GameObjects in the footer, which UpdateBadge shows or
    /// hides.
    /// </summary>
    public GameObject QuestCampaign
    {
        get
        {
            if (questCampaign == null)
            {
                questCampaign = Page.FooterObject.transform.Find("FooterIcon/2_Quest/Campaign").gameObject;
            }
            return questCampaign;
        }
    }
    public GameObject UnitCampaign
    {
        get
        {
            if (unitCampaign == null)
            {
                unitCampaign = Page.FooterObject.transform.Find("FooterIcon/4_Unit/Campaign").gameObject;
            }
            return unitCampaign;
        }
    }

    public MyPageSubFooter SubFooter
    {
        get
        {
            if (subFooter == null)
            {
                subFooter = L3Object.transform.FindComponent<MyPageSubFooter>("SubFooterPanel");
            }
            return subFooter;
        }
    }
    /// <summary>
    /// Unlike SubFooter, this property attaches the component when it is missing. If
    /// "FunctionFooter" is not found, it returns null and searches again on the next call.
    /// </summary>
    public MyPageFunctionFooter FunctionFooter
    {
        get
        {
            if (functionFooter != null)
            {
                return functionFooter;
            }

            var go = L3Object.transform.FindGameObject("FunctionFooter");
            if (go != null)
            {
                functionFooter = go.AddMissingComponent<MyPageFunctionFooter>();
            }
            return functionFooter;
        }
    }

    /// <summary>
    /// Builds the home screen for a scene entry. Page.manager is set first so that pages created in
    /// the routing below can call back into this instance. PrepareCache runs before any route
    /// because PreparePage and the popup toggles read the button arrays it fills. The parameters
    /// dictionary decides which pages end up on Page.stack.
    /// </summary>
    public void Prepare(Dictionary<string, object> parameters)
    {
        Page.manager = this;
        PrepareBadge();

        // Teardown removes this same handler, so each Prepare should be paired with a Teardown.
        SingletonMonoBehaviour<BackKeyService>.Instance.AddHandler(OnBackKey);

        NoticeButton.SetOnClick(OnInformationClick);
        headerObject.GetComponent<MyPageHeaderManager>().Prepare();
        PrepareCache();

        // Starts the topic subscription only if it is not already running. PrepareUserChatRoomPage
        // later stops and restarts it around a topic refresh.
        if (!SingletonMonoBehaviour<UserTopicService>.Instance.HasSubscribed)
        {
            SingletonMonoBehaviour<UserTopicService>.Instance.StartSubscribe();
        }

        SetEventAnimation();

        // MyPageController側で表示制御を行うのでここでは強制非表示
        MyPagePanelWarpperTransform.gameObject.SetActive(false);

        // 通信を伴うためEnergy更新処理を実行
        SingletonMonoBehaviour<PerformanceService>.Instance.SaveEnergy(null);

        // Each case below, except the tutorial paths and the default, empties Page.stack before
        // rebuilding it. OnBackKey only goes back while the stack has entries, so the pages pushed
        // here form the whole back history.
        switch (MyPageController.GetParamType(parameters))
        {
            case MyPageController.ParamType.BattleResult:
                // In the tutorial, TutorialService shows the result and advances the tutorial step
                // when its callback fires, instead of using the normal result panel.
                if (SingletonMonoBehaviour<TutorialService>.Instance.IsTutorial())
                {
                    SingletonMonoBehaviour<TutorialService>.Instance.ShowResultPage(parameters, _ => SingletonMonoBehaviour<TutorialService>.Instance.NextStep());
                }
                else
                {
                    Page.stack.Clear();
                    var page = Page.PreparePrefab("Quest/Prefabs", "NewQuestResultPanel", L2Object, new Page.Anchor(top: 193, bottom: -193), false).GetComponent<QuestResultPage>();
                    page.Prepare(parameters);
                }
                break;

            case MyPageController.ParamType.GuildBattleResult:
                Page.stack.Clear();
                var guildBattleResultPage = Page.PreparePagePrefab<GuildBattleQuestResultPage>("GuildBattle/Prefabs", "GuildBattleQuestResultPanel", L2Object, new Page.Anchor(top: 193, bottom: -193), false);
                guildBattleResultPage.Prepare(parameters);
                break;

            // Builds a MyPage with the scout background, then pushes a call category page, so that
            // leaving the gacha result returns to that page.
            case MyPageController.ParamType.GachaResult:
                Page.stack.Clear();

                var myPage = PrepareMyPage();
                myPage.UseBackground("MyPage/ScoutPageBG");

                var callCategoryPage = ShowCallCategoryPage();

                // Defaults apply when a key is absent. For example, parameters without "tabNo"
                // leave PreparedTabNo at -1. The (int) casts require boxed int values; any other
                // boxed type throws InvalidCastException.
                int preparedGachaInterfaceId = 0;
                int preparedTabNo = -1;
                if (parameters.ContainsKey("uiId"))
                {
                    preparedGachaInterfaceId = (int)parameters["uiId"];
                }
                if (parameters.ContainsKey("tabNo"))
                {
                    preparedTabNo = (int)parameters["tabNo"];
                }
                callCategoryPage.PreparedGachaInterfaceId = preparedGachaInterfaceId;
                callCategoryPage.PreparedTabNo = preparedTabNo;

                Page.stack.Push(callCategoryPage);

                // "gachaResults" is required here. A missing key throws KeyNotFoundException.
                var gachaResults4 = (List<GachaResult>)parameters["gachaResults"];
                CallCategoryPage.PrepareGachaResultPage(gachaResults4);
                break;

            case MyPageController.ParamType.GachaTicketResult:
                Page.stack.Clear();

                var myPage2 = PrepareMyPage();
                myPage2.UseBackground("MyPage/ScoutPageBG");

                // The stack is rebuilt along the indirect path unless "pageFrom" names
                // CallCategoryPage. When "pageFrom" is present, "activeGachaUiId" must be present
                // too.
                bool showByIndirect = true;
                int uiId = 0;
                if (parameters.ContainsKey("pageFrom"))
                {
                    var pageFrom = (CallTicketPage.InformationTo.PageFrom)((int)parameters["pageFrom"]);
                    uiId = ((int)parameters["activeGachaUiId"]);
                    if (pageFrom == CallTicketPage.InformationTo.PageFrom.CallCategoryPage)
                    {
                        showByIndirect = false;
                    }
                }

                // Indirect path: the stack becomes Menu, ItemListCategory, ItemList (Other
                // category) and CallTicket, so backing out walks through the item menus. The
                // direct path pushes only CallCategory and CallTicket.
                if (showByIndirect)
                {
                    Page.stack.Push(MenuPage.Create());
                    Page.stack.Push(ItemListCategoryPage.Create());

                    var itemListPage = ItemListPage.Create();
                    itemListPage.defaultCategory = ItemListPage.ItemCategory.Other;
                    Page.stack.Push(itemListPage);

                    var callTicketPage = CallTicketPage.ShowCallTicketPage();
                    // The value goes through ToString before int.Parse, so both a boxed int and a
                    // numeric string work. Non-numeric text throws FormatException.
                    callTicketPage.GachaId = int.Parse(parameters["gachaId"].ToString());

                    Page.stack.Push(callTicketPage);
                }
                else
                {
                    var callCategoryPage2 = ShowCallCategoryPage();
                    callCategoryPage2.PreparedGachaInterfaceId = uiId;
                    callCategoryPage2.PreparedTabNo = -1;

                    Page.stack.Push(callCategoryPage2);

                    var callTicketPage = CallTicketPage.ShowCallTicketPage();
                    callTicketPage.GachaId = int.Parse(parameters["gachaId"].ToString());

                    Page.stack.Push(callTicketPage);
                }

                var gachaResults5 = (List<GachaResult>)parameters["gachaResults"];
                CallCategoryPage.PrepareGachaResultPage(gachaResults5);
                break;

            // Pushes the MyPage first, so going back from the shop returns home.
            case MyPageController.ParamType.ToShopPage:
                Page.stack.Clear();
                var myPage3 = PrepareMyPage();
                myPage3.UseBackground("MyPage/ScoutPageBG");
                Page.stack.Push(myPage3);

                ShopPage.Show();
                break;

            // Pushes the MyPage, then opens the guild category page, which fetches guild info
            // before it switches.
            case MyPageController.ParamType.ToGuildPage:
                Page.stack.Clear();
                var myPage4 = PrepareMyPage();
                Page.stack.Push(myPage4);

                PrepareGuildCategoryPage();
                break;

            default:
                if (SingletonMonoBehaviour<TutorialService>.Instance.IsTutorial())
                {
                    SingletonMonoBehaviour<TutorialService>.Instance.NextStep();
                }
                else
                {
                    // 戻りではなく復帰だった場合はcurrentを破棄しないとdestroyされない
                    Page.current = null;
                    OnHomeTap();
                }
                break;
        }
    }

    /// <summary>
    /// Only instantiates the prefab under L2 and returns its page, without calling Prepare. Callers
    /// either push the page onto Page.stack or pass it to PreparePage.
    /// </summary>
    public CallCategoryPage ShowCallCategoryPage()
    {
        var t = Page.PreparePrefab("Scout/Prefabs", "CallCategoryPanel", L2Object, new Page.Anchor(top: 193, bottom: -193), false);
        return t.GetComponent<CallCategoryPage>();
    }

    /// <summary>
    /// Undoes Prepare: the back-key handler is removed, pending fetch callbacks are dropped, and
    /// the MyPage is torn down and forgotten so the next MyPage access searches again. The badge
    /// interval from PrepareBadge is bound only to this gameObject, so it keeps running until the
    /// object is destroyed.
    /// </summary>
    public void Teardown()
    {
        SingletonMonoBehaviour<BackKeyService>.Instance.RemoveHandler(OnBackKey);

        if (teardownDisposable != null)
        {
            teardownDisposable.Clear();
        }

        if (mypage != null)
        {
            mypage.Teardown();
            mypage = null;
        }

        TeardownBackground();
    }

    /// <summary>
    /// Set only when the event animation fetch completes and its load returns an object. It stays
    /// null otherwise, and OnHomeTap checks it before toggling it.
    /// </summary>
    private GameObject myPageEventAnimation;

    /// <summary>
    /// Clears every click delegate on the multi footer button. EnableOtherButtons changes only
    /// isEnabled, so it does not restore them.
    /// </summary>
    private void DisableMultiFooterButton()
    {
        Transform footerIconTransform = Page.FooterObject.transform.Find("FooterIcon");
        UIButton multiButton = footerIconTransform.Find("3_Multi").GetComponent<UIButton>();
        multiButton.onClick.Clear();
    }

    /// <summary>
    /// Starts five fetches. Each callback loads its asset only after WillFetch emits. Every
    /// subscription is registered in teardownDisposable, so Teardown cancels loads still pending.
    /// The event animation is requested only when the user service gives a non-empty asset name.
    /// </summary>
    private void SetEventAnimation()
    {
        GameObject parent = AnimationTransform.gameObject;
        var eventAnimationAssetName = SingletonMonoBehaviour<UserService>.Instance.MyPageAnimationAssetName;

        if (eventAnimationAssetName != string.Empty)
        {
            string assetPath = string.Format("Mypage/{0}", eventAnimationAssetName);
            SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(assetPath).Subscribe(_ =>
            {
                var go = SingletonMonoBehaviour<ResourceService>.Instance.Load<GameObject>(assetPath);
                if (go != null)
                {
                    // Attached under the same Anim transform that the base animation uses.
                    // OnHomeTap later shows or hides this instance.
                    myPageEventAnimation = NGUITools.AddChild(parent, go);
                }
            }).AddTo(teardownDisposable, gameObject);
        }

        SingletonMonoBehaviour<ResourceService>.Instance.WillFetch("Mypage/Anim").Subscribe(_ =>
        {
            var go = SingletonMonoBehaviour<ResourceService>.Instance.Load<GameObject>("Mypage/Anim");
            if (go != null)
            {
                var instanceGO = NGUITools.AddChild(AnimationTransform.gameObject, go);
                // Renaming drops the "(Clone)" suffix that instantiation adds, so the instance
                // carries the prefab's name.
                instanceGO.name = go.name;
            }
        }).AddTo(teardownDisposable, gameObject);

        SingletonMonoBehaviour<ResourceService>.Instance.WillFetch("Mypage/PresentIcon").Subscribe(_ =>
        {
            var go = SingletonMonoBehaviour<ResourceService>.Instance.Load<GameObject>("Mypage/PresentIcon");
            if (go != null)
            {
                var instanceGO = NGUITools.AddChild(PresentTransform.gameObject, go);
                instanceGO.name = go.name;
                // AddChild resets the child's local position, so the prefab's own offset is copied
                // back.
                instanceGO.transform.localPosition = go.transform.localPosition;
            }
        }).AddTo(teardownDisposable, gameObject);

        SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(MYPAGE_CLOUD_BG_NAME).Subscribe(_ =>
        {
            // Every SpriteRenderer under the cloud object receives the same sprite. LoadSprite is
            // called once per renderer.
            var cache = BackgroundCloud.GetComponentsInChildren<SpriteRenderer>();
            cache.ForEach(cloudSprite =>
            {
                cloudSprite.sprite = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite(MYPAGE_CLOUD_BG_NAME);
            });
        }).AddTo(teardownDisposable, gameObject);

        SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(MYPAGE_SKY_BG_NAME).Subscribe(_ =>
        {
            var skySprite = BackgroundSky.GetComponent<SpriteRenderer>();
            skySprite.sprite = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite(MYPAGE_SKY_BG_NAME);
        }).AddTo(teardownDisposable, gameObject);
    }

    /// <summary>
    /// Runs inside Prepare before the panel wrapper is hidden. GetComponentsInChildren skips
    /// inactive objects by default, so a MyPage button inactive at this moment is never toggled by
    /// the enable and disable methods. popupButtons always holds exactly these three buttons.
    /// </summary>
    private void PrepareCache()
    {
        footerTransform = Page.FooterObject.transform;
        footerButtons = footerTransform.GetComponentsInChildren<UIButton>();

        menuButton = Page.HeaderObject.transform.Find("RightBG/RealmIcon/Menu").GetComponent<UIButton>();

        mypageButtons = GameObject.Find("L1").transform.Find("MyPagePanelWrapper/MyPagePanel/MyPage").GetComponentsInChildren<UIButton>();
        popupButtons = new UIButton[] { StartMissionTransform.GetComponent<UIButton>(), MissionTransform.GetComponent<UIButton>(), PresentTransform.GetComponent<UIButton>() };
    }

    /// <summary>
    /// After GoToRootPage emits, all buttons are re-enabled except the footer entry named by
    /// buttonName, and only then does the page run its own Prepare.
    /// </summary>
    private void PreparePage<T>(T page, string buttonName) where T : Page
    {
        Page.GoToRootPage<T>(page).Subscribe(_ =>
        {
            EnableOtherButtons(buttonName);
            page.Prepare();
        });
    }

    /// <summary>
    /// Instantiates a fresh MyPage prefab under L2 without preparing it. Callers either push it or
    /// pass it to PreparePage.
    /// </summary>
    private MyPage PrepareMyPage()
    {
        var anchor = new Page.Anchor(top: 193, bottom: -193);
        var t = Page.PreparePrefab("MyPage/Prefabs", "MyPage", L2Object, anchor, false);
        return t.GetComponent<MyPage>();
    }

    /// <summary>
    /// Runs three steps in a chain: guild battle schedules, then the login bonus check, then (only
    /// when a bonus exists) queueing each bonus item's bundle and fetching them. After that the
    /// popup buttons are enabled and the home page becomes root. The event animation toggle below
    /// runs at once and does not wait for this chain.
    /// </summary>
    public void OnHomeTap()
    {
        var page = PrepareMyPage();
        SingletonMonoBehaviour<UserService>.Instance.CheckGuildBattleSchedules()
            .Done(() =>
            {
                SingletonMonoBehaviour<UserService>.Instance.CheckLoginBonus().Done(
                    () =>
                    {
                        if (SingletonMonoBehaviour<UserService>.Instance.HasLoginBonus())
                        {
                            SingletonMonoBehaviour<UserService>.Instance.LoginBonusItemList.ForEach(item => item.WillFetchAssetBundle());
                            SingletonMonoBehaviour<ResourceService>.Instance.Fetch().Done(() =>
                            {
                                EnablePopupButtons();
                                PreparePage(page, "1_Home");
                            });
                        }
                        else
                        {
                            EnablePopupButtons();
                            PreparePage(page, "1_Home");
                        }
                    });
            });

        if (myPageEventAnimation)
        {
            myPageEventAnimation.SetActive(SingletonMonoBehaviour<UserService>.Instance.IsEventAnimationEnable());
        }
    }

    /// <summary>
    /// Differs from OnNormalQuestClick only in first disabling the popup buttons.
    /// </summary>
    public void OnQuestTap()
    {
        DisablePopupButtons();
        var anchor = new Page.Anchor(top: 0, bottom: 0);
        var t = Page.PreparePrefab("Quest/Prefabs", "MainStoryChapterAreaSelect", L2Object, anchor, false);
        var page = t.GetComponent<ChapterAreaSelectPage>();
        PreparePage(page, "2_quest");
    }

    public void OnUnitTap()
    {
        DisablePopupButtons();
        var anchor = new Page.Anchor(top: 193, bottom: -193);
        var t = Page.PreparePrefab("Units/Prefabs", "UnitCategory", L2Object, anchor, false);
        var page = t.GetComponent<UnitCategoryPage>();
        PreparePage(page, "3_unit");
    }

    /// <summary>
    /// Pushes the current page before tearing it down, so GoBackPage can return to it. This path
    /// skips PreparePage and leaves button states as they are. Page.current must be non-null.
    /// </summary>
    public void OnShoppingMallTap()
    {
        Page.stack.Push(Page.current);
        Page.current.Teardown();
        var anchor = new Page.Anchor(top: 0, bottom: 0);
        var t = Page.PreparePrefab("ShoppingMall/Prefabs", "ShoppingMall", L2Object, anchor, false);
        t.GetComponent<ShoppingMallPage>().Prepare();
    }

    /// <summary>
    /// Each MyPage popup handler first tears down the bonus balloon on the current MyPage.
    /// </summary>
    public void OnMissionTap()
    {
        this.MyPage.PoolBonusBalloon.Teardown();
        MissionPopup.OpenWithRequest();
    }

    public void OnMultiTap()
    {
        DisablePopupButtons();
        var anchor = new Page.Anchor(top: 0, bottom: 0);
        var page = Page.PreparePagePrefab<MultiTopPage>("Quest/Prefabs/Multi", "MultiTopPanel", L2Object, anchor);
        PreparePage(page, "4_multi");
    }

    /// <summary>
    /// Guild members go straight to the category page. Non-members with a pending subscription
    /// first request guild status. If that response shows membership, the join time is stored and
    /// the category page opens; otherwise the select page opens. Everyone else goes to the select
    /// page.
    /// </summary>
    public void OnRealmTap()
    {
        DisablePopupButtons();
        if (SingletonMonoBehaviour<UserService>.Instance.BelongsToGuild)
        {
            PrepareGuildCategoryPage();
        }
        else
        {
            if (SingletonMonoBehaviour<UserService>.Instance.PendingSubscription)
            {
                API.Requester requester = new API.Requester();
                API.GuildStatusRequest guildStatusRequest = new API.GuildStatusRequest();

                requester.Add(guildStatusRequest).Done((API.Response res) =>
                    {
                        SingletonMonoBehaviour<UserService>.Instance.PrepareGuildStatus(res as API.GuildStatusResponse);
                        if (SingletonMonoBehaviour<UserService>.Instance.BelongsToGuild)
                        {
                            SingletonMonoBehaviour<UserService>.Instance.Player.GuildJoinableAt = (res as API.GuildStatusResponse).GuildJoinableAt;
                            PrepareGuildCategoryPage();
                        }
                        else
                        {
                            PrepareGuildSelectPage();
                        }
                    });
                requester.Start();
            }
            else
            {
                PrepareGuildSelectPage();
            }
        }
    }

    /// <summary>
    /// Returns at once if the guild category page is already showing, which avoids a duplicate
    /// instance. Otherwise the prefab is created immediately, but the switch waits until
    /// FetchAllInfo on the user's guild completes.
    /// </summary>
    public void PrepareGuildCategoryPage()
    {
        if (Page.current is GuildCategoryPage)
        {
            return;
        }
        var anchor = new Page.Anchor(top: 0, bottom: 0);
        var t = Page.PreparePrefab("Realm/Prefabs", "GuildCategoryPanel", L2Object, anchor, false);
        var page = t.GetComponent<GuildCategoryPage>();

        Guild guild = SingletonMonoBehaviour<UserService>.Instance.Guild;
        guild.FetchAllInfo().Done(() =>
        {
            PreparePage(page, "4_realm");
        });
    }

    /// <summary>
    /// Unlike the category page, this page switches without fetching guild data, and PreparePrefab
    /// is called without its last argument.
    /// </summary>
    public void PrepareGuildSelectPage()
    {
        var anchor = new Page.Anchor(top: 193, bottom: -271);
        var t = Page.PreparePrefab("Realm/Prefabs", "GuildSelectPanel", L2Object, anchor);
        var page = t.GetComponent<GuildSelectPage>();
        PreparePage(page, "4_realm");
    }

    /// <summary>
    /// PreparedTabNo is -1, the same value Prepare uses when no "tabNo" parameter arrives.
    /// </summary>
    public void OnGachaTap()
    {
        DisablePopupButtons();
        var anchor = new Page.Anchor(top: 193, bottom: -193);
        CallCategoryPage page = ShowCallCategoryPage();
        page.PreparedTabNo = -1;
        PreparePage(page, "5_gacha");
    }

    public void OnMenuTap()
    {
        TapMenu();
    }

    /// <summary>
    /// Returns the page as soon as the root transition is requested. page.Prepare runs later,
    /// inside the GoToRootPage subscription.
    /// </summary>
    public MenuPage TapMenu()
    {
        DisablePopupButtons();

        var page = MenuPage.Create();

        PreparePage(page, "6_etc");

        return page;
    }

    public void OnShopTap()
    {
    }

    /// <summary>
    /// Back navigation shared by the on-screen button and the back key. A back-key call has no
    /// current UIButton, so BackButton stands in as the target that carries the sound component.
    /// UIButton.current is reset afterwards so a later key press does the same.
    /// </summary>
    public void OnBackTap()
    {
        if (UIButton.current == null)
        {
            UIButton.current = BackButton;
        }

        // 遷移先、共用Pageの部分でSEが変わるのでBindする直前に替えること
        var soundEffectComponent = NGUITools.AddMissingComponent<SoundEffectComponent>(UIButton.current.gameObject);
        // beforeAction is attached once per button. Afterwards the existing delegate is kept, and
        // it reads Page.current each time it runs.
        if (soundEffectComponent.beforeAction == null)
        {
            soundEffectComponent.beforeAction = () =>
        {
            // 遷移元のPageから判断
            if (Page.current != null && Page.current.IsBackButtonClicked)
            {
                var key = SoundEffect.Key.Cancel;
                Type type = Page.current.GetType();
                // Only these two page types swap the Cancel sound for SwipeAlbum, and only when
                // the page reports that its back button was clicked.
                if (type == typeof(AlbumCategoryPage) || type == typeof(ArchivedStoryPage))
                {
                    key = SoundEffect.Key.SwipeAlbum;
                }
                soundEffectComponent.soundEffectKey = key;
            }
        };
        }

        Page.GoBackPage();
        UIButton.current = null;
    }

    /// <summary>
    /// Ignored when there is no current page or a quest result is showing. With history on the
    /// stack, it acts like the back button. With an empty stack, it asks to quit on the home page
    /// or on the "RegistController" screen, and goes home from anywhere else.
    /// </summary>
    public void OnBackKey()
    {
        if (Page.current == null || Page.current is QuestResultPage)
        {
            return;
        }

        if (Page.stack.Count > 0)
        {
            OnBackTap();
        }
        else
        {
            // MyPageで戻る場合も表示させる
            if (Page.current is MyPage || SingletonMonoBehaviour<LocateService>.Instance.CurrentControllerName == "RegistController")
            {
                Initializer.ConfirmApplicationQuit();
            }
            else
            {
                OnHomeTap();
            }
        }
    }

    public void OnNormalQuestClick()
    {
        var anchor = new Page.Anchor(top: 0, bottom: 0);
        var t = Page.PreparePrefab("Quest/Prefabs", "MainStoryChapterAreaSelect", L2Object, anchor, false);
        var page = t.GetComponent<ChapterAreaSelectPage>();
        PreparePage(page, "2_quest");
    }

    /// <summary>
    /// Unlike CreateAreaPage, these handlers do not push the torn-down page, so the new selection
    /// page replaces it rather than stacking on it.
    /// </summary>
    public void OnWeekQuestClick()
    {
        Page.current.Teardown();
        var anchor = new Page.Anchor(top: 0, bottom: 0);
        var t = Page.PreparePrefab("Quest/Prefabs", "WeekQuestAreaSelect", L2Object, anchor, false);
        var page = t.GetComponent<WeekQuestAreaSelectPage>();
        page.Prepare();
    }

    /// <summary>
    /// Event selection opens only when EventMap has at least one entry. Otherwise the tap does
    /// nothing.
    /// </summary>
    public void OnEventQuestClick()
    {
        // 期間外の場合は無効
        if (SingletonMonoBehaviour<UserService>.Instance.EventMap.Count <= 0)
        {
            return;
        }

        Page.current.Teardown();
        var anchor = new Page.Anchor(top: 0, bottom: 0);
        var page = Page.PreparePagePrefab<EventSelectPage>("Quest/Prefabs/Multi", "EventSelectPanel", L2Object, anchor);
        page.Prepare();
    }

    /// <summary>
    /// Calling Subscribe with no handlers is what starts each page's creation observable. Event
    /// types not listed here create nothing.
    /// </summary>
    public void CreateEventQuest(EventContext context)
    {
        switch (context.Type)
        {
            case EventContext.EventType.Ranking:
                RankingEventTopPage.CreatePage(context, L2Object).Subscribe();
                return;

            case EventContext.EventType.Delivery:
                DeliveryEventTopPage.CreatePage(context, L2Object).Subscribe();
                return;

            case EventContext.EventType.Normal:
                NormalEventTopPage.CreatePage(context, L2Object).Subscribe();
                return;

            case EventContext.EventType.ScoreRanking:
                ScoreRankingEventTopPage.CreatePage(context, L2Object).Subscribe();
                return;
        }
    }

    /// <summary>
    /// Pushes the current page before tearing it down, so going back from stage select returns to
    /// the area page.
    /// </summary>
    public void CreateAreaPage(Battle.GameType gameType, int areaId)
    {
        Page.stack.Push(Page.current);
        Page.current.Teardown();
        var anchor = new Page.Anchor(top: 193, bottom: -193);
        var t = Page.PreparePrefab("Quest/Prefabs", "StageSelect", L2Object, anchor, false);
        var page = t.GetComponent<StageSelectPage>();
        page.Prepare(gameType, areaId);
    }

    public void OnSubStoryQuestClick()
    {
        Page.current.Teardown();
        var anchor = new Page.Anchor(top: 0, bottom: 0);
        var t = Page.PreparePrefab("Quest/Prefabs", "TrialQuestSelect", L2Object, anchor, false);
        var page = t.GetComponent<TrialQuestSelectPage>();
        page.Prepare();
    }

    public void OnDemoQuestClick()
    {
        Page.current.Teardown();
        var anchor = new Page.Anchor(top: 0, bottom: 0);
        var t = Page.PreparePrefab("Quest/Prefabs", "DemoQuestAreaSelect", L2Object, anchor, false);
        var page = t.GetComponent<DemoQuestAreaSelectPage>();
        page.Prepare();
    }

    /// <summary>
    /// Shows the overlay before the request. Only the failure path hides it here. On success the
    /// start-dash popup opens with the response.
    /// </summary>
    public void OnStartMissionClick()
    {
        InvisibleOverlay.Instance.Show(4);
        this.MyPage.PoolBonusBalloon.Teardown();

        API.Requester requester = new API.Requester();
        API.StartDashAchievementListRequest startDashAchievementListRequest = new API.StartDashAchievementListRequest();
        requester.Add(startDashAchievementListRequest)
            .Done((API.Response res) =>
            {
                API.StartDashAchievementListResponse achievementList = res as API.StartDashAchievementListResponse;

                StartDashAchievementPopup popup = PopupComponent.PreparePopupPrefab<StartDashAchievementPopup>("MyPage/Prefabs", "StartDashAchievementPopup");
                popup.Open(achievementList);
            })
            .Fail((API.Response res) => InvisibleOverlay.Instance.Hide());

        requester.Start();
    }

    /// <summary>
    /// All buttons stay disabled while the present list loads. On success the notice data is stored
    /// and the popup opens. Its teardown refreshes the MyPage badges, and its close re-enables
    /// every button except the home entry. On failure every button is re-enabled.
    /// </summary>
    public void OnPresentClick()
    {
        this.MyPage.PoolBonusBalloon.Teardown();
        DisableAllButtons();

        API.Requester.StartWith(new API.PresentListRequest())
            .Done((API.Response res) =>
                 {
                     SingletonMonoBehaviour<UserService>.Instance.PrepareNotice(res as API.PresentListResponse);

                    string bundlePath = "MyPage/Prefabs";
                    string animationPath = "PresentPopUp";
                    PresentPopup presentPopUp = PopupComponent.PreparePopupPrefab<PresentPopup>(bundlePath, animationPath);

                     // First() takes a single emission, so each callback runs once per popup.
                     presentPopUp.OnTeardownAsObservable()
                                 .First()
                                 .Subscribe(_ => PreparePresentBox());

                     presentPopUp.OnCloseAsObservable()
                                 .First()
                                 .Subscribe(_ => EnableOtherButtons("1_Home"));
                     presentPopUp.Open();
                 }).Fail((API.Response _) => EnableAllButtons());
    }

    public void OnInformationClick()
    {
        this.MyPage.PoolBonusBalloon.Teardown();
        ShowInformation();
    }

    /// <summary>
    /// Same button handling as the present popup: the information badge request must complete
    /// before the popup opens, and a failure re-enables all buttons.
    /// </summary>
    public void ShowInformation()
    {
        DisableAllButtons();

        API.Requester requester = new API.Requester();
        API.UpdateInformationBadgeRequest badgeCheckRequest = new API.UpdateInformationBadgeRequest();
        requester.Add(badgeCheckRequest);
        requester.Start().Done(() =>
       {
           string bundlePath = "MyPage/Prefabs";
           string animationPath = "InformationPopUp";

           InformationPopup infoPopUp = PopupComponent.PreparePopupPrefab<InformationPopup>(bundlePath, animationPath);
           infoPopUp.OnCloseAsObservable()
                     .First()
                     .Subscribe(_ => EnableOtherButtons("1_Home"));
           infoPopUp.Open();
       }).Fail(() => EnableAllButtons());
    }

    public void OnFriendClick()
    {
        Page.stack.Push(Page.current);
        Page.current.Teardown();
        Page.Anchor anchor = new Page.Anchor(top: 193, bottom: -193);
        // Page.manager is this instance once Prepare has run, so the page is created under the
        // same L2 layer.
        var t = Page.PreparePrefab("OtherMenu/Prefabs/Friend", "FriendMenu", Page.manager.L2Object, anchor, false);
        var page = t.GetComponent<FriendMenuPage>();

        page.Prepare();
    }

    public void OnTopicListClick()
    {
        UserChatRoomPage.JointTopicListButton();
        TopicListPage.PrepareTopicListPage();
    }

    /// <summary>
    /// Refreshes the current MyPage's badges. OnPresentClick calls this when the present popup
    /// tears down.
    /// </summary>
    public void PreparePresentBox()
    {
        this.MyPage.UpdateBadge();
    }

    public void PrepareInformation()
    {

    }

    /// <summary>
    /// Opens the chat room once the user's topic map agrees with guild membership. A guild member
    /// without a guild topic triggers a topic refresh with the subscription paused. If the guild
    /// topic is still missing afterwards, the user's Guild is cleared, and the method calls itself
    /// again with the refreshed data. A non-member's stale guild topic is removed. The page is
    /// shown after the first topic fetch, with the loading view covering the wait.
    /// </summary>
    public void PrepareUserChatRoomPage()
    {
        DisablePopupButtons();

        if (SingletonMonoBehaviour<UserService>.Instance.BelongsToGuild)
        {
            if (!SingletonMonoBehaviour<UserService>.Instance.UserTopicMap.ContainsKey(Topic.GUILD_ID))
            {
                SingletonMonoBehaviour<UserTopicService>.Instance.StopSubscribe();

                API.Requester.StartWith(new API.UserTopicListRequest())
                             .Done((res) =>
                             {
                                 SingletonMonoBehaviour<UserService>.Instance.PrepareUserTopic(res as API.UserTopicListResponse);
                             })
                             .Done(() =>
                             {
                                SingletonMonoBehaviour<UserTopicService>.Instance.StartSubscribe();

                                if (!SingletonMonoBehaviour<UserService>.Instance.UserTopicMap.ContainsKey(Topic.GUILD_ID))
                                {
                                    SingletonMonoBehaviour<UserService>.Instance.Guild = null;
                                }

                                PrepareUserChatRoomPage();
                             })
                             .Fail(()=>
                             {
                                 SingletonMonoBehaviour<UserTopicService>.Instance.StartSubscribe();
                             });
                return;
            }
        }
        else
        {
            if (SingletonMonoBehaviour<UserService>.Instance.UserTopicMap.ContainsKey(Topic.GUILD_ID))
            {
                SingletonMonoBehaviour<UserService>.Instance.UserTopicMap.Remove(Topic.GUILD_ID);
            }
        }

        SingletonMonoBehaviour<LoadingManager>.Instance.Show();

        // The error callback only hides the loading view, so a failed first fetch leaves the
        // current page in place.
        SingletonMonoBehaviour<UserTopicService>.Instance.OnFirstFetchAsObservable().Subscribe(
            (_) =>
            {
                SingletonMonoBehaviour<LoadingManager>.Instance.Hide();
                ShowUserChatRoomPage();
            },
            (_) =>
            {
                SingletonMonoBehaviour<LoadingManager>.Instance.Hide();
            });
    }

    private void ShowUserChatRoomPage()
    {
        UserChatRoomPage.DivisionTopicListButton();

        Page.GoToNextPage<UserChatRoomPage>("Communication/Prefabs", "UserChatRoomPanel", Page.manager.L2Object, true)
            .Subscribe((page) =>
            {
                page.Prepare();
            });
    }

    /// <summary>
    /// Emits one value only if a current page existed and was torn down. It emits nothing otherwise
    /// and never calls OnCompleted.
    /// </summary>
    private IObservable<UniRx.Unit> WillTeardownIfPageHasCurrent(Page page)
    {
        return Observable.Create<UniRx.Unit>((observer) =>
        {
            if (Page.current != null)
            {
                Page.current.Teardown();
                Page.current = null;
                observer.OnNext(UniRx.Unit.Default);
            }

            return Disposable.Empty;
        });
    }

    /// <summary>
    /// Passing an empty name makes EnableOtherButtons skip the footer lookup, so every cached
    /// button ends up enabled.
    /// </summary>
    public void EnableAllButtons()
    {
        EnableOtherButtons(string.Empty);
    }

    /// <summary>
    /// First enables every footer button, MyPage button and the menu button, then disables the
    /// footer button named by buttonName. Transform.Find here looks only among the footer's direct
    /// children. A name with no matching child leaves everything enabled. For example, "1_Home"
    /// keeps home disabled only if the footer has a direct child called "1_Home".
    /// </summary>
    public void EnableOtherButtons(string buttonName)
    {
        foreach (var button in footerButtons)
        {
            button.isEnabled = true;
        }
        foreach (var button in mypageButtons)
        {
            button.isEnabled = true;
        }
        menuButton.isEnabled = true;

        if (String.IsNullOrEmpty(buttonName))
        {
            return;
        }

        var pageTransform = footerTransform.Find(buttonName);
        if (pageTransform == null)
        {
            return;
        }

        var pageButton = pageTransform.GetComponent<UIButton>();
        pageButton.isEnabled = false;
    }

    public void DisableAllButtons()
    {
        foreach (var button in footerButtons)
        {
            button.isEnabled = false;
        }
        foreach (var button in mypageButtons)
        {
            button.isEnabled = false;
        }
        menuButton.isEnabled = false;
    }

    /// <summary>
    /// Switches the component's enabled flag rather than isEnabled, so these three buttons are
    /// controlled separately from the footer and MyPage button toggles.
    /// </summary>
    public void EnablePopupButtons()
    {
        foreach (var button in popupButtons)
        {
            button.enabled = true;
        }
    }

    public void DisablePopupButtons()
    {
        foreach (var button in popupButtons)
        {
            button.enabled = false;
        }
    }

    /// <summary>
    /// The one-argument overload always passes autoHide as true.
    /// </summary>
    public IObservable<UniRx.Unit> ShowAwake(int unitMasterId)
    {
        return ShowAwake(unitMasterId, true);
    }

    /// <summary>
    /// Looks up MyPageAwake under L4 on every call instead of going through the cached L4Object.
    /// </summary>
    public IObservable<UniRx.Unit> ShowAwake(int unitMasterId, bool autoHide)
    {
        var awake = GameObject.Find("L4").transform.Find("MyPageAwake").GetComponent<MyPageAwake>();
        return awake.Show(unitMasterId, autoHide);
    }

    /// <summary>
    /// Hides the awake view, then tears it down. A later ShowAwake finds the same component again.
    /// </summary>
    public void HideAwake()
    {
        var awake = GameObject.Find("L4").transform.Find("MyPageAwake").GetComponent<MyPageAwake>();
        awake.Hide();
        awake.Teardown();
    }

    /// <summary>
    /// Updates the badges once immediately, then every BADGE_STATUS_CHECK_SPAN seconds. The
    /// interval is bound to the gameObject rather than teardownDisposable, so Teardown does not
    /// stop it.
    /// </summary>
    private void PrepareBadge()
    {
        UpdateBadge();

        Observable.Interval(TimeSpan.FromSeconds(Page.BADGE_STATUS_CHECK_SPAN)).Subscribe(_ =>
        {
            UpdateBadge();
        }).AddTo(gameObject);
    }

    /// <summary>
    /// "New" takes priority over "Free". For example, with IsGachaNew false and CanGachaFree true,
    /// the badge reads "Free" and is shown. With none of the three flags set, it is hidden and its
    /// text is left unchanged.
    /// </summary>
    public void UpdateBadge()
    {
        if (SingletonMonoBehaviour<UserService>.Instance.Badge.IsGachaNew())
        {
            GachaBadge.Text.text = "New";
            GachaBadge.gameObject.SetActive(true);
        }
        else
        {
            var isFree = SingletonMonoBehaviour<UserService>.Instance.Badge.CanGachaFree ||
                         SingletonMonoBehaviour<UserService>.Instance.Badge.FreeReleasedGacha;
            if (isFree)
            {
                GachaBadge.Text.text = "Free";
            }
            GachaBadge.gameObject.SetActive(isFree);
        }

        RealmBadge.SetActive(SingletonMonoBehaviour<UserService>.Instance.Badge.IsNewGuild);
        // Each footer campaign marker is shown only while the campaign service returns a campaign
        // of that kind.
        QuestCampaign.SetActive(SingletonMonoBehaviour<CampaignService>.Instance.ChoiceQuestCampaign() != null);
        UnitCampaign.SetActive(SingletonMonoBehaviour<CampaignService>.Instance.ChoiceTrainingCampaign() != null);
    }

    /// <summary>
    /// Shows the latest text message of each unmuted topic in turn on the log label, switching
    /// every LOG_UPDATE_INTERVAL seconds. The topic list is captured once here, so topics muted or
    /// added later are not reflected. Every subscription goes into d, and disposing d stops both
    /// the button and the rotation. With no unmuted topics, the label is hidden and no rotation
    /// starts.
    /// </summary>
    public void PrepareLog(Transform logTransform, CompositeDisposable d)
    {
        UILabel logLabel = logTransform.Find("Balloon/Label").GetComponent<UILabel>();

        UIButton logButton = logTransform.Find("LogButton/Button").GetComponent<UIButton>();
        logButton.OnClickAsObservable().Subscribe(_ => Page.manager.PrepareUserChatRoomPage()).AddTo(d);

        var topicList = SingletonMonoBehaviour<UserService>.Instance.UserTopicMap.Values.Where(u => u.IsMute == false).Select(u => u.Topic).ToList();

        if (topicList.Count > 0)
        {
            logLabel.gameObject.SetActive(true);
            logLabel.text = string.Empty;

            Action<int> updateLog = null;
            // Starting at index, the loop walks the list in a circle until it finds a topic with a
            // text message, then shows that message. If no topic has one, the label keeps its
            // previous text. Either way, the next call is scheduled. For example, with three
            // topics, updateLog(2) where topic 2 has no text wraps to 0 and shows topic 0; the
            // timer then calls updateLog(1).
            updateLog = (index) =>
            {
                // Wraps past the last topic to 0. The lambda captures the index variable, so it
                // always reads the value that index holds when it runs.
                Func<int> nextIndex = () => index + 1 < topicList.Count ? index + 1 : 0;

                int originIndex = index;

                do
                {
                    var topic = topicList[index];

                    // とりあえず最初のメッセージを表示する
                    var msg = topic.MessageList.FirstOrDefault(m => m.IsText);
                    if (msg != null)
                    {
                        // とりあえずメッセージを適当に整形する
                        string txt_msg = !String.IsNullOrEmpty(msg.UserName) ? String.Format("{0}:{1}", msg.UserName, msg.Message) : msg.Message;

                        // Finds the map key of the topic by its id. Keys 3, 4 and 5 select the
                        // three room colours. Any other key, including the default pair returned
                        // when no entry matches, keeps the guild colour.
                        var pair = SingletonMonoBehaviour<UserService>.Instance.UserTopicMap.FirstOrDefault(p => p.Value.Topic.Id == topic.Id);
                        var logColor = GUILD_LOG_COLOR;
                        switch (pair.Key)
                        {
                            case 3:
                                logColor = ROOM1_LOG_COLOR;
                                break;

                            case 4:
                                logColor = ROOM2_LOG_COLOR;
                                break;

                            case 5:
                                logColor = ROOM3_LOG_COLOR;
                                break;

                            default:
                                break;
                        }

                        // Wraps the text in NGUI colour markup: "[RRGGBB]" opens the colour and
                        // "[-]" closes it. For example, key 3 gives "[EB5555]name:text[-]".
                        txt_msg = "[" + logColor.r.ToString("X2") + logColor.g.ToString("X2") + logColor.b.ToString("X2") + "]" + txt_msg + "[-]";
                        logLabel.text = txt_msg;

                        break;
                    }
                    else
                    {
                        index = nextIndex.Invoke();
                    }
                } while (originIndex != index);

                Observable.Timer(TimeSpan.FromSeconds(LOG_UPDATE_INTERVAL)).Subscribe(_ =>
                {
                    updateLog(nextIndex());
                }).AddTo(d);
            };

            // Rotation starts only after the topic service's first fetch, beginning at topic 0.
            // Each call then schedules its own successor.
            SingletonMonoBehaviour<UserTopicService>.Instance.OnFirstFetchAsObservable().Subscribe(_ =>
            {
                updateLog(0);
            }).AddTo(d);
        }
        else
        {
            logLabel.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Prepare hides this wrapper. PrepareBackground and TeardownBackground show and hide it
    /// together with the home background.
    /// </summary>
    public Transform MyPagePanelWarpperTransform
    {
        get
        {
            if (myPagePanelWarpperTransform == null)
            {
                myPagePanelWarpperTransform = GameObject.Find("L1").transform.Find("MyPagePanelWrapper");
            }
            return myPagePanelWarpperTransform;
        }
    }
    private Transform myPagePanelWarpperTransform;
    public Transform HomeBackgroundTransform
    {
        get
        {
            if (homeBackgroundTransform == null)
            {
                homeBackgroundTransform = this.transform.Find("HomeBackground");
            }
            return homeBackgroundTransform;
        }
    }
    private Transform homeBackgroundTransform;
    /// <summary>
    /// Null until ShowGuildBackground creates the background, and null again after
    /// HideGuildBackground.
    /// </summary>
    public Transform GuildBackgroundTransform
    {
        get
        {
            return guildBackground;
        }
    }
    private Transform guildBackground;

    /// <summary>
    /// Builds the guild background only when none exists. A later call while it exists changes
    /// nothing, even with a different guild. The prefab is attached immediately. The four facility
    /// sprites are set and shown only after the installation sprites are fetched, using the given
    /// guild or, by default, the user's guild.
    /// </summary>
    public void ShowGuildBackground(Guild guild = null)
    {
        if (guildBackground == null)
        {
            GameObject prefab = Resources.Load<GameObject>("Realm/Prefabs/GuildBackground");
            GameObject go = UnityEngine.Object.Instantiate(prefab) as GameObject;
            go.name = "GuildBackground";
            go.transform.SetParent(this.transform, false);
            guildBackground = go.transform;

            // 背景は先に表示する
            if (guild == null)
            {
                guild = SingletonMonoBehaviour<UserService>.Instance.Guild;
            }

            SingletonMonoBehaviour<ResourceService>.Instance.WillFetch("sprites/common/installation").Subscribe(_ =>
            {
                // 設備をセット
                guildBackground.Find("BGBlacksmith").GetComponent<SpriteRenderer>().sprite = guild.Blacksmith.GetIconSprite(true);
                guildBackground.Find("BGDiningRoom").GetComponent<SpriteRenderer>().sprite = guild.DiningRoom.GetIconSprite(true);
                guildBackground.Find("BGStrongBox").GetComponent<SpriteRenderer>().sprite = guild.StrongBox.GetIconSprite(true);

                guildBackground.Find("BGBlacksmith").gameObject.SetActive(true);
                guildBackground.Find("BGDiningRoom").gameObject.SetActive(true);
                guildBackground.Find("BGStrongBox").gameObject.SetActive(true);
                var trainingRoom = guildBackground.Find("BGTrainingRoom");
                trainingRoom.GetComponent<SpriteRenderer>().sprite = guild.TrainingRoom.GetIconSprite(true);
                trainingRoom.gameObject.SetActive(true);
            }).AddTo(teardownDisposable, gameObject);
        }
    }

    /// <summary>
    /// Destroys the background instance, so the next ShowGuildBackground builds a fresh one.
    /// </summary>
    public void HideGuildBackground()
    {
        if (guildBackground != null)
        {
            GameObject.Destroy(guildBackground.gameObject);
            guildBackground = null;
        }
    }

    /// <summary>
    /// A static lookup by scene path, which finds the guild background without an instance of this
    /// class.
    /// </summary>
    public static Transform GetGuildBacktroundTransform()
    {
        return GameObject.Find("MyPageRoot").transform.Find("Game/GuildBackground");
    }

    /// <summary>
    /// Switches back to the home view: the guild background is destroyed, then the home background
    /// and panel wrapper are shown.
    /// </summary>
    public void PrepareBackground()
    {
        HideGuildBackground();

        HomeBackgroundTransform.gameObject.SetActive(true);
        MyPagePanelWarpperTransform.gameObject.SetActive(true);
    }

    /// <summary>
    /// Hides the home background and panel wrapper. Teardown calls this. A guild background that is
    /// showing is left untouched.
    /// </summary>
    public void TeardownBackground()
    {
        HomeBackgroundTransform.gameObject.SetActive(false);
        MyPagePanelWarpperTransform.gameObject.SetActive(false);
    }
}
