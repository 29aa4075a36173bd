/*
 * Runs the home screen page. Prepare activates the panels, starts the cloud rotation and the log,
 * queues login bonus and realm assets, and after asset preparation calls OnPrepareAssetBundle.
 * That method plays any pending login bonus popups as coroutines and sets up the realm icon, the
 * pool bonus, the badges and the home banners. Most scene objects are found lazily by path under
 * the "L1" or "L5" roots and cached in fields. Every subscription goes into eventResources, so
 * Prepare or PrepareTutorial must create it before any helper subscribes, and Teardown or
 * OnDestroy disposes it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Story;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using UniLinq;
using Promises;

public class MyPage : Page {
  // 背景

  // マイページ背景名
  public static readonly string MYPAGE_BG_NAME = "MyPage/MypageBG2";
  // 土地アイコン名
  public static readonly string MYPAGE_REALM_ICON_NAME = "Sprites/Common/MypageRealm";
  // 雲移動速度
  public static readonly float CLOUD_ROTATION_SPEED = 0.5f;

  // ログインボーナスプレハブ名
  private static readonly string LOGIN_BONUS_PREFAB_NAME = "LoginBonus";
  // ログインボーナススタンププレハブ名
  private static readonly string LOGIN_BONUS_STAMP_PREFAB_NAME = "LoginBonusStamp";

  // おこづかい
  private static readonly float POOL_BONUS_STATUS_CHECK_SPAN = 5.0f;

  // マイページイベントリソース
  private CompositeDisposable eventResources;

  // ログインボーナスプレハブ
  private GameObject loginBonusPrefab;
  // ログインボーナストランスフォーム
  private Transform loginBonusTransform;
  // ログインボーナススタンププレハブ
  private GameObject loginBonusStampPrefab;
  // ログインボーナストランスフォームディクショナリ
  private Dictionary<LoginBonusType, Transform> loginBonusTransformDictionary;

  // おこづかいトランスフォーム
  private Transform poolBonusTransform;
  // おこづかいアニメーショントランスフォーム
  private Transform poolBonusAnimationTransform;
  // おこづかいバルーントランスフォーム
  private Transform poolBonusBalloonTransform;
  // おこづかいバルーン
  private PoolBonusBalloon poolBonusBalloon;
  // おこづかいステータス変更
  private Subject<PoolBonusState> onPoolBonusStatusChange = new Subject<PoolBonusState>();

  // 土地トランスフォーム
  private Transform realmTransform;

  // パーティのユニット
  private MyPageUnitManager unitManager;

  // ホームバナーリスト
  private List<HomeBanner> homeBanners;

  // インフォメーションバッジ
  private CommonBadgeComponent informationBadge;
  // ミッションバッジ
  private CommonBadgeComponent missionBadge;
  // プレゼントボックスバッジ
  private CommonBadgeComponent presentBadge;
  // フレンド申請バッジ
  private Transform friendApplicationBadge;
  // スタートミッションバッジ
  private CommonBadgeComponent startMissionBadge;

  // ログインボーナスプレハブ名
  private GameObject LoginBonusPrefab {
    get {
      // Builds the Resources path "MyPage/Prefabs/LoginBonus" and loads it whenever the backing
      // field is null; the loaded prefab is returned without being stored.
      return loginBonusPrefab ??
        Resources.Load<GameObject>(string.Format("MyPage/Prefabs/{0}", LOGIN_BONUS_PREFAB_NAME));
    }
  }

  /// <summary>
  /// ログインボーナストランスフォーム
  /// </summary>
  private Transform LoginBonusTransform {
    get {
      if (loginBonusTransform == null) {
        // The popup is created once as a child of manager.L5Object and given a fixed name; later
        // calls return the same instance, which the animation coroutine shows and hides.
        loginBonusTransform = NGUITools.AddChild(manager.L5Object, LoginBonusPrefab).transform;
        loginBonusTransform.name = LOGIN_BONUS_PREFAB_NAME;
      }
      return loginBonusTransform;
    }
  }

  // ログインボーナススタンププレハブ名
  private GameObject LoginBonusStampPrefab {
    get {
      return loginBonusStampPrefab ??
        Resources.Load<GameObject>(string.Format("MyPage/Prefabs/{0}", LOGIN_BONUS_STAMP_PREFAB_NAME));
    }
  }

  /// <summary>
  /// ログインボーナストランスフォームディクショナリ
  /// </summary>
  private Dictionary<LoginBonusType, Transform> LoginBonusTransformDictionary {
    get {
      if (loginBonusTransformDictionary == null) {
        // Built on first access, which also instantiates the popup through LoginBonusTransform.
        // Each bonus type maps to one child panel. The Accumulation1 panel is also the one used
        // for every story sequence, whatever the item's own type.
        loginBonusTransformDictionary = new Dictionary<LoginBonusType, Transform>() {
          { LoginBonusType.Normal, LoginBonusTransform.Find("NormalLoginBonus")},
          { LoginBonusType.Period, LoginBonusTransform.Find("StartDashLoginBonus")},
          { LoginBonusType.Special, LoginBonusTransform.Find("EventBonus")},
          { LoginBonusType.Accumulation1, LoginBonusTransform.Find("TotalLoginBonus")}
        };
      }
      return loginBonusTransformDictionary;
    }
  }

  /// <summary>
  /// おこづかいトランスフォーム
  /// </summary>
  private Transform PoolBonusTransform {
    get {
      // Transform.Find returns null for a missing path, so a failed lookup is simply retried on
      // the next access.
      if (poolBonusTransform == null) {
        poolBonusTransform = GameObject.Find("L1").transform.Find("MyPagePanelWrapper/MyPagePanel/MyPage/Anim/PoolBonus");
      }
      return poolBonusTransform;
    }
  }

  /// <summary>
  /// おこづかいアニメーショントランスフォーム
  /// </summary>
  private Transform PoolBonusAnimationTransform {
    get {
      if (poolBonusAnimationTransform == null) {
        poolBonusAnimationTransform = GameObject.Find("L1").transform.Find("MyPagePanelWrapper/MyPagePanel/MyPage/Anim/Anim/PoolBonus");
      }
      return poolBonusAnimationTransform;
    }
  }

  /// <summary>
  /// おこづかいバルーントランスフォーム
  /// </summary>
  private Transform PoolBonusBalloonTransform {
    get {
      if (poolBonusBalloonTransform == null) {
        poolBonusBalloonTransform = GameObject.Find("L5").transform.Find("PoolBonusBalloon");
      }
      return poolBonusBalloonTransform;
    }
  }

  /// <summary>
  /// おこづかいバルーン
  /// </summary>
  public PoolBonusBalloon PoolBonusBalloon {
    get {
      if (poolBonusBalloon == null) {
        // AddMissingComponent reuses a PoolBonusBalloon already on the object or adds one, so
        // repeated Prepare cycles do not stack components.
        poolBonusBalloon = NGUITools.AddMissingComponent<PoolBonusBalloon>(PoolBonusBalloonTransform.gameObject);
      }
      return poolBonusBalloon;
    }
  }

  /// <summary>
  /// インフォメーションバッジ
  /// </summary>
  public CommonBadgeComponent InformationBadge {
    get {
      if (informationBadge == null) {
        informationBadge = NGUITools.AddMissingComponent<CommonBadgeComponent>(GameObject.Find("L1").transform.Find("MyPagePanelWrapper/MyPagePanel/MyPage/NoticeButton/CommonBadge").gameObject);
      }
      return informationBadge;
    }
  }

  /// <summary>
  /// ミッションバッジ
  /// </summary>
  public CommonBadgeComponent MissionBadge {
    get {
      if (missionBadge == null) {
        missionBadge = NGUITools.AddMissingComponent<CommonBadgeComponent>(GameObject.Find("L1").transform.Find("MyPagePanelWrapper/MyPagePanel/MyPage/Mission/CommonBadge").gameObject);
      }
      return missionBadge;
    }
  }

  /// <summary>
  /// プレゼントボックスバッジ
  /// </summary>
  public CommonBadgeComponent PresentBadge {
    get {
      if (presentBadge == null) {
        presentBadge = NGUITools.AddMissingComponent<CommonBadgeComponent>(GameObject.Find("L1").transform.Find("MyPagePanelWrapper/MyPagePanel/MyPage/Present/CommonBadge").gameObject);
      }
      return presentBadge;
    }
  }

  /// <summary>
  /// フレンド申請バッジ
  /// </summary>
  public Transform FriendApplicationBadge {
    get {
      if (friendApplicationBadge == null) {
        friendApplicationBadge = GameObject.Find("L1").transform.Find("MyPagePanelWrapper/MyPagePanel/MyPage/Anim/Anim/Friend/Letter");
      }
      return friendApplicationBadge;
    }
  }

  /// <summary>
  /// スタートミッションバッジ
  /// </summary>
  public CommonBadgeComponent StartMissionBadge {
    get {
      if (startMissionBadge == null) {
        // Delegates to the static GetStartMissionBadge so that the same badge lookup is shared
        // with callers that have no MyPage instance.
        startMissionBadge = GetStartMissionBadge();
      }
      return startMissionBadge;
    }
  }

  /// <summary>
  /// スタートミッションバッジ取得
  /// </summary>
  /// <returns></returns>
  public static CommonBadgeComponent GetStartMissionBadge() {
    // Unlike the instance properties, this searches the scene on every call and caches nothing.
    return NGUITools.AddMissingComponent<CommonBadgeComponent>(GameObject.Find("L1").transform.Find("MyPagePanelWrapper/MyPagePanel/MyPage/StartMissionButton/CommonBadge").gameObject);
  }

  /// <summary>
  /// ログインボーナスを取得
  /// </summary>
  private void WillFetchLoginBonus() {
    // Only queues paths here. It adds the special sprite when the campaign is both special and
    // enabled, each reward item's icon, and each story's body image, face image and position
    // model, so that ShowLoginBonusAnimation can use them.
    if (UserService.Instance.HasLoginBonus()) {
      UserService.Instance.LoginBonusItemList.ForEach(loginBonusItem => {
        if (loginBonusItem.Campaign.IsSpecialType && loginBonusItem.Campaign.IsEnabled) {
          ResourceService.Instance.WillFetch(loginBonusItem.Campaign.SpecialSpritePath);
        }
        loginBonusItem.Campaign.ItemList.ForEach(loginBonusItemMaster => {
          ResourceService.Instance.WillFetch(AssetPath.GetItem((ItemType)loginBonusItemMaster.Item.TypeId, loginBonusItemMaster.Item.ChildMasterId));
        });
        loginBonusItem.StoryList.ForEach(loginBonusStory => {
          ResourceService.Instance.WillFetch(loginBonusStory.ImagePath);
          ResourceService.Instance.WillFetch(loginBonusStory.FaceImagePath);
          ResourceService.Instance.WillFetch(loginBonusStory.ImagePositionModelPath);
        });
      });
    }
  }

  /// <summary>
  /// 準備中表示
  /// </summary>
  public override void Prepare() {
    // A fresh CompositeDisposable must exist before PrepareCore, because PrepareMyPageTop and
    // PrepareLog add subscriptions to it.
    Page.current = this;
    eventResources = new CompositeDisposable();
    UseBGM(PageBgm.MyPage);
    UseBackground(MYPAGE_BG_NAME);

    // These steps need no fetched assets and run at once; everything that depends on the queued
    // assets waits for the Done callback below.
    PrepareCore();
    HideSubFooter();
    Enable();
    WillFetch();
    PrepareAssetBundle().Done(() => {
      OnPrepareAssetBundle();
    });
  }

  private void WillFetch() {
    WillFetchLoginBonus();
    ResourceService.Instance.WillFetch(MYPAGE_REALM_ICON_NAME);
  }

  /// <summary>
  /// Left empty, so no page-specific bundle work is added here; this page's assets are queued
  /// through WillFetch before PrepareAssetBundle is called.
  /// </summary>
  protected override void PrepareAssetBundleCore() {
  }

  /// <summary>
  /// チュートリアル終了時
  /// </summary>
  public void OnTutorialFinished() {
    // PrepareTutorial skips WillFetch and asset preparation, so finishing the tutorial runs the
    // same fetch-then-setup path that Prepare uses.
    WillFetch();
    PrepareAssetBundle().Done(() => {
      OnPrepareAssetBundle();
    });
  }

  /// <summary>
  /// AssetBundle準備完了時
  /// </summary>
  public void OnPrepareAssetBundle() {
    UpdateNavigationPanels();
    // A null list means there is nothing to animate. StartCoroutine does not block, so the setup
    // calls below run while the popups play.
    List<LoginBonusItem> itemsList = UserService.Instance.PopLoginBonusItemList();
    if (itemsList != null) {
      UserService.Instance.AddDummyPresent();
      StartCoroutine(ShowLoginBonusAnimation(itemsList));
    }
    // The realm step needs the realm icon sprite queued by WillFetch, which is one reason this
    // runs only after asset preparation.
    manager.PreparePresentBox();
    PrepareRealm();
    PreparePoolBonus();
    PrepareBadge();
    PrepareHomeBanners();
  }

  /// <summary>
  /// チュートリアル準備
  /// </summary>
  public void PrepareTutorial(bool isFirst) {
    // Tutorial variant of Prepare. It fetches the BGM explicitly instead of calling UseBGM, and it
    // skips the login bonus, realm, pool bonus, badge and banner setup.
    Page.current = this;
    eventResources = new CompositeDisposable();
    UseBackground(MYPAGE_BG_NAME);
    ResourceService.Instance.WillFetch(AssetPath.GetBgm(PageBgm.MyPage));
    // ResourceService.Fetch loads what WillFetch queued; the BGM is prepared only once that load
    // is done.
    ResourceService.Instance.Fetch().Done(() => {
      Page.PrepareBGM(PageBgm.MyPage);
    });
    PrepareCore();
    HideSubFooter();
    Enable();
    UpdateNavigationPanels();

    // On the first visit the MyPage message is shown, then a tap guide on the quest footer icon;
    // when the guide emits it is hidden and the step advances. Later visits show only the ending
    // talk before advancing.
    if (isFirst) {
      var questButtonBg = manager.footerTransform.Find("FooterIcon/2_Quest");
      TutorialService.Instance.ShowMessageWindow(TutorialMessageId.MyPage, MessageWindowPosition.Top)
      .SelectMany(_ => {
        return TutorialUtility.ShowTapGuide(questButtonBg);
      })
      .Subscribe(guide => {
        guide.Hide();
        ProgressTutorialStep();
      });
    } else {
      TutorialService.Instance.ShowMessageWindow(TutorialMessageId.EndingTalk, MessageWindowPosition.Top)
      .Subscribe(_ => {
        ProgressTutorialStep();
      });
    }
  }

  public override void Teardown() {
    if (eventResources != null) {
      // Disposing first stops the cloud Update, the pool bonus and badge intervals and the button
      // streams before their objects are deactivated below.
      eventResources.Dispose();
      eventResources = null;
    }
    // Cancels any pending Invoke of PrepareCore by its method name.
    CancelInvoke("PrepareCore");
    TeardownPart();
    // Clearing the cached balloon makes the PoolBonusBalloon property look the component up again
    // on the next use.
    if (poolBonusBalloon != null) {
      poolBonusBalloon.Teardown();
      poolBonusBalloon = null;
    }
    if (homeBanners != null) {
      // PrepareHomeBanners instantiates new banners on every preparation, so they are destroyed
      // here; otherwise each visit would add another copy under the same parents.
      foreach (HomeBanner homeBanner in homeBanners) {
        Destroy(homeBanner.gameObject);
      }
      homeBanners.Clear();
      homeBanners = null;
    }
    Disable();
  }

  /// <summary>
  /// 準備中表示
  /// </summary>
  private void PrepareCore() {
    // PreparePart activates the footer and the page panel first; the top, mission button and log
    // steps then look up objects inside that panel.
    PreparePart();
    PrepareMyPageTop();
    PrepareStartDashMissionButton();
    PrepareLog();
  }

  /// <summary>
  /// パーツ準備
  /// </summary>
  private void PreparePart () {
    FooterObject.SetActive(true);
    manager.MyPagePanelWarpperTransform.gameObject.SetActive(true);
    // Unit setup is paired with UnitManager.Teardown in TeardownPart.
    UnitManager.Prepare();
  }

  /// <summary>
  /// パーツ解放
  /// </summary>
  private void TeardownPart () {
    // Mirrors PreparePart, except that the footer is left in its current state.
    UnitManager.Teardown();
    manager.MyPagePanelWarpperTransform.gameObject.SetActive(false);
  }

  /// <summary>
  /// パーティのユニット
  /// </summary>
  public MyPageUnitManager UnitManager {
    get {
      if (unitManager == null) {
        // Resolved once from the Units child and cached; both PreparePart and TeardownPart go
        // through this property.
        unitManager = GameObject.Find("L1").transform.FindComponent<MyPageUnitManager>("MyPagePanelWrapper/MyPagePanel/MyPage/Units");
      }
      return unitManager;
    }
  }

  /// <summary>
  /// マイページトップ
  /// </summary>
  private void PrepareMyPageTop() {
    var homeBgTrans = manager.HomeBackgroundTransform;
    var cloudTrans = homeBgTrans.Find("MypageCloud");
    // Each frame turns the cloud about the z axis by deltaTime × 0.5 degrees. At 60 fps that is
    // about 0.0083 degrees per frame, or one full turn every 720 seconds. The subscription ends
    // when eventResources is disposed.
    this.UpdateAsObservable().Subscribe(_ => {
      float scrollSpan = Time.deltaTime * CLOUD_ROTATION_SPEED;
      cloudTrans.rotation *= Quaternion.AngleAxis(scrollSpan, Vector3.forward);
    }).AddTo(eventResources);
  }

  /// <summary>
  /// 土地を準備
  /// </summary>
  private void PrepareRealm() {
    // Loops over i = 1 to 6. Each child named "1" to "6" gets the sprite "MypageRealm_i" from the
    // realm icon asset. Only the child equal to the player's RealmId stays active, so a RealmId
    // outside 1–6 hides all of them.
    for(int i = 1; i < 7; ++i) {
      Transform realmTransform = RealmTransform.Find(i.ToString());
      SpriteRenderer spriteRenderer = realmTransform.FindComponent<SpriteRenderer>("Icon");
      spriteRenderer.sprite = ResourceService.Instance.LoadSprite(MYPAGE_REALM_ICON_NAME, string.Format("MypageRealm_{0}", i));
      bool isActive = UserService.Instance.Player.RealmId == i;
      realmTransform.gameObject.SetActive(isActive);
    }
  }

  /// <summary>
  /// 土地トランスフォーム
  /// </summary>
  private Transform RealmTransform {
    get {
      if (realmTransform == null) {
        realmTransform = GameObject.Find("L1").transform.Find("MyPagePanelWrapper/MyPagePanel/MyPage/Realm");
      }
      return realmTransform;
    }
  }

  /// <summary>
  /// スタートミッションボタン準備
  /// </summary>
  private void PrepareStartDashMissionButton() {
    User user = UserService.Instance.Player;
    // A completed start dash mission hides the whole button. Otherwise, during the tutorial the
    // "New" marker is shown. In every other case nothing is changed.
    if (user.IsCompleteStartDashMission) {
      Transform startMissionButtonTransform = GameObject.Find("L1").transform.Find("MyPagePanelWrapper/MyPagePanel/MyPage/StartMissionButton");
      startMissionButtonTransform.gameObject.SetActive(false);
    } else if (TutorialService.Instance.IsTutorial()) {
      Transform startMissionNewTransform = GetStartMissionNewTransform();
      startMissionNewTransform.gameObject.SetActive(true);
    }
  }

  /// <summary>
  /// ホームバナーの準備
  /// </summary>
  private void PrepareHomeBanners() {
    // A new list is made on each call; Teardown destroys these instances and clears it.
    homeBanners = new List<HomeBanner>();
    // MEMO:新規追加したらここに追加
    homeBanners.Add(PrepareHomeBannersCore("MyPage/Prefabs/HomeBannerBadge", "MyPagePanelWrapper/MyPagePanel/MyPage/Campaign"));
    homeBanners.Add(PrepareHomeBannersCore("MyPage/Prefabs/HomeQuestBannerBadge", "MyPagePanelWrapper/MyPagePanel/MyPage"));
    homeBanners.Add(PrepareHomeBannersCore("MyPage/Prefabs/HomeGuildBannerBadge", "MyPagePanelWrapper/MyPagePanel/MyPage/LermeButton"));
    homeBanners.Add(PrepareHomeBannersCore("MyPage/Prefabs/HomePrimaryBannerBadge", "MyPagePanelWrapper/MyPagePanel/MyPage/Campaign"));
  }

  /// <summary>
  /// ホームバナーの準備の
  /// </summary>
  /// <param name="prefabPath"></param>
  /// <param name="transfromPath"></param>
  /// <returns></returns>
  private HomeBanner PrepareHomeBannersCore(string prefabPath, string transfromPath) {
    // SetParent with worldPositionStays false keeps the prefab's local position relative to the
    // new parent. The HomeBannerIndicator component is optional, but HomeBanner is required.
    var prefab = Resources.Load<GameObject>(prefabPath);
    var bannerGo = Instantiate(prefab) as GameObject;
    var parentBannerTransform = GameObject.Find("L1").transform.Find(transfromPath);
    bannerGo.transform.SetParent(parentBannerTransform, false);
    var banner = bannerGo.GetComponent<HomeBanner>();
    banner.Prepare();
    var bannerIndicator = bannerGo.GetComponent<HomeBannerIndicator>();
    if (bannerIndicator != null) {
      bannerIndicator.Prepare();
    }
    return banner;
  }

  /// <summary>
  /// スタートミッション New Transform 取得
  /// </summary>
  /// <returns></returns>
  public static Transform GetStartMissionNewTransform() {
    return GameObject.Find("L1").transform.Find("MyPagePanelWrapper/MyPagePanel/MyPage/StartMissionButton/New");
  }

  /// <summary>
  /// ログインボーナスアニメーション
  /// </summary>
  /// <param name="itemList"></param>
  /// <returns></returns>
  private IEnumerator ShowLoginBonusAnimation(List<LoginBonusItem> itemList) {
    // Performance is raised for the whole sequence; SaveEnergy(null) is called at the end of each
    // item's core coroutine.
    PerformanceService.Instance.WasteEnergy(this);

    // The overlay stays up for all items and is hidden only after the last one, together with the
    // popup root.
    InvisibleOverlay.Instance.Show(4);
    LoginBonusTransform.gameObject.SetActive(true);
    // Items are shown in ascending Campaign.DisplayOrder. Each item's coroutine is awaited, so
    // popups appear one at a time.
    foreach (LoginBonusItem item in itemList.OrderBy(item => { return item.Campaign.DisplayOrder; })) {
      yield return StartCoroutine(ShowLoginBonusAnimationCore(item));
    }
    InvisibleOverlay.Instance.Hide();
    LoginBonusTransform.gameObject.SetActive(false);
  }

  /// <summary>
  /// ログインボーナスアニメーション処理本体
  /// </summary>
  /// <param name="item"></param>
  /// <returns></returns>
  private IEnumerator ShowLoginBonusAnimationCore(LoginBonusItem item) {
    // Every panel is hidden before each item, so only the panel chosen for that item becomes
    // visible.
    foreach (Transform transform in LoginBonusTransformDictionary.Values) {
      transform.gameObject.SetActive(false);
    }
    LoginBonusType bonusType = item.Campaign.BonusType;
    // Only Normal, Period and Special show the stamp popup; any other type goes straight to the
    // story check. The stamp sound is scheduled 0.4 s later through Invoke, which looks the method
    // up by its name string.
    switch (item.Campaign.BonusType) {
    case LoginBonusType.Normal:
    case LoginBonusType.Period:
    case LoginBonusType.Special:
      Invoke("PlaySoundEffectStamp", 0.4f);
      yield return StartCoroutine(StartLoginBonusPopupAnimation(item, LoginBonusTransformDictionary[bonusType]));
      break;
    }
    // The character story runs only when the item has at least one story, and it always uses the
    // Accumulation1 panel.
    if (item.StoryList.Count > 0) {
      yield return StartCoroutine(StartLoginBonusCharacterAnimation(item, LoginBonusTransformDictionary[LoginBonusType.Accumulation1]));
    }
    PerformanceService.Instance.SaveEnergy(null);
  }

  /// <summary>
  /// Called through Invoke by name; renaming it would silently stop the stamp sound.
  /// </summary>
  public void PlaySoundEffectStamp() {
    SoundEffect.PlaySE(AudioService.Instance, SoundEffect.Key.Stamp);
  }

  /// <summary>
  /// ログインボーナスポップアップアニメーション
  /// </summary>
  /// <param name="item"></param>
  /// <param name="transform"></param>
  /// <returns></returns>
  private IEnumerator StartLoginBonusPopupAnimation(LoginBonusItem item, Transform transform) {
    Transform popupTransform = transform.Find("PopUp");
    Transform itemTransform = popupTransform.Find("Item");
    Transform overlayTransform = popupTransform.Find("overlay");
    UITweener popupTween = popupTransform.GetComponent<UITweener>();
    UITweener overlayTween = overlayTransform != null ? overlayTransform.GetComponent<UITweener>() : null;
    // Slots are ordered by their numeric names, so "10" comes after "2". int.Parse throws if any
    // child of Item has a name that is not a number.
    List<Transform> containerTransformList = itemTransform.Cast<Transform>().OrderBy(t => int.Parse(t.name)).ToList();
    bool isOnceBonus = item.Campaign.ItemList.Count == 1;
    // Slots beyond the reward count are hidden. With exactly one reward, every slot ends up
    // hidden: slot 0 through the first branch, and the rest through the count check. A Period
    // campaign labels every slot with item.Accumulation; other types use index + 1, so slot 2
    // reads day 3.
    containerTransformList.ForEachWithIndex((containerTransform, index) => {
      if (index == 0 && isOnceBonus) {
        containerTransform.gameObject.SetActive(false);
      } else if (index < item.Campaign.ItemList.Count) {
        LoginBonusItemMaster itemMaster = item.Campaign.ItemList[index];
        containerTransform.gameObject.SetActive(true);
        int dayCount = item.Campaign.BonusType == LoginBonusType.Period ? item.Accumulation : index + 1;
        containerTransform.Find("DayBG/Label").GetComponent<UILabel>().text = string.Format("{0}日目", dayCount);
        containerTransform.Find("Item/Label").GetComponent<UILabel>().text = string.Format("×{0}", itemMaster.Count);
        // TypeId is converted to ItemType through its string form; Enum.Parse accepts the numeric
        // string as the enum value.
        ItemType itemType = (ItemType)System.Enum.Parse(typeof(ItemType), itemMaster.Item.TypeId.ToString());
        containerTransform.Find("Item/ItemIcon").GetComponent<UI2DSprite>().sprite2D = Item.FindSprite(itemType, itemMaster.Item.ChildMasterId, itemMaster.Item.Params);
      } else {
        containerTransform.gameObject.SetActive(false);
      }
    });
    // A special campaign replaces the popup background with its own sprite, loaded from the path
    // queued in WillFetch.
    if (item.Campaign.IsEnableSpecialCampaign) {
      var backgroundTransform = popupTransform.Find("PopUpBG/BG");
      var background2DSprite = backgroundTransform.GetComponent<UI2DSprite>();
      background2DSprite.sprite2D = ResourceService.Instance.LoadSprite(item.Campaign.SpecialSpritePath);
    }
    // Stamps are collected only from active slots, so list indices follow the visible slots and
    // not the child names.
    var stampTweenList = this.GetStampTweenList(containerTransformList.Where(t => { return t.gameObject.activeSelf; }));
    transform.gameObject.SetActive(true);
    popupTransform.gameObject.SetActive(true);
    // Stamps ranked before item.BonusIndex are shown already pressed, with their tweens disabled;
    // the others are hidden until the new stamp is played below.
    stampTweenList.ForEachWithIndex((tween, index) => {
      if (index < item.BonusIndex) {
        tween.gameObject.SetActive(true);
        tween.enabled = false;
      } else {
        tween.gameObject.SetActive(false);
      }
    }, 1);
    // The popup tween, and the overlay tween when the overlay exists, are reset and played
    // together; the coroutine waits until both finish.
    popupTween.ResetToBeginning();
    if (overlayTween != null) {
      overlayTween.ResetToBeginning();
      yield return Observable.WhenAll(
        overlayTween.PlayOnceAsObservable(),
        popupTween.PlayOnceAsObservable()
      ).StartAsCoroutine();
    } else {
      yield return popupTween.PlayOnceAsObservable().StartAsCoroutine();
    }
    // For a single-reward popup no stamp is played. Period always stamps the first visible slot.
    // Other types stamp slot BonusIndex − 1, for example the third visible slot when BonusIndex is
    // 3, but only when BonusIndex does not exceed the stamp count.
    if (!isOnceBonus) {
      UITweener stampTween = null;
      if (item.Campaign.BonusType == LoginBonusType.Period) {
        stampTween = stampTweenList.FirstOrDefault();
      } else if (item.BonusIndex <= stampTweenList.Count) {
        stampTween = stampTweenList[item.BonusIndex - 1];
      }
      if (stampTween != null) {
        stampTween.gameObject.SetActive(true);
        stampTween.ResetToBeginning();
        yield return stampTween.PlayOnceAsObservable().StartAsCoroutine();
      }
    }
    // Waits for the first left-button press or tap after the animations before the next item can
    // start.
    yield return this.UpdateAsObservable().Where(_ => Input.GetMouseButtonDown(0)).First().StartAsCoroutine();
  }

  /// <summary>
  /// スタンプアニメーション用トゥイーンのリスト取得
  /// </summary>
  /// <param name="containerTransformList"></param>
  /// <returns></returns>
  private List<UITweener> GetStampTweenList(IEnumerable<Transform> containerTransformList) {
    // An existing stamp child is reused; otherwise one is added from the prefab and renamed so the
    // next Find reuses it. First() throws if the stamp has no UITweener, inactive children
    // included.
    return containerTransformList.Select(containerTransform => {
      Transform stampTransform = containerTransform.Find(LOGIN_BONUS_STAMP_PREFAB_NAME);
      if (stampTransform == null) {
        stampTransform = NGUITools.AddChild(containerTransform.gameObject, LoginBonusStampPrefab).transform;
        stampTransform.name = LOGIN_BONUS_STAMP_PREFAB_NAME;
      }
      return stampTransform.GetComponentsInChildren<UITweener>(true).First();
    }).ToList();
  }

  /// <summary>
  /// ログインボーナスポップアップアニメーション
  /// </summary>
  /// <param name="item"></param>
  /// <param name="transform"></param>
  /// <returns></returns>
  private IEnumerator StartLoginBonusCharacterAnimation(LoginBonusItem item, Transform transform) {
    Transform popupTransform = transform.Find("PopUp");
    Transform getItemTransform = popupTransform.Find("GetItem");
    Transform nextItemTransform = popupTransform.Find("NestItem");
    Transform balloonTransform = popupTransform.Find("Balloon");
    Transform actorTransform = popupTransform.Find("Actor");
    Transform bodyTransform = actorTransform.Find("Body");
    UI2DSprite bodySprite = bodyTransform.Find("Sprite").GetComponent<UI2DSprite>();
    UI2DSprite faceSprite = bodyTransform.Find("Face").GetComponent<UI2DSprite>();
    UILabel balloonLabel = balloonTransform.Find("Label").GetComponent<UILabel>();
    // The current reward is always filled in. The next reward's count and icon are set only when
    // NextMaster exists; otherwise that panel keeps whatever it last showed.
    getItemTransform.Find("Label").GetComponent<UILabel>().text = string.Format("×{0}", item.Master.Count);
    LoginBonusItemMaster nextMaster = item.NextMaster;
    if (nextMaster != null) {
      nextItemTransform.Find("Label").GetComponent<UILabel>().text = string.Format("×{0}", item.NextMaster.Count);
      ItemType nextItemType = (ItemType)System.Enum.Parse(typeof(ItemType), nextMaster.Item.TypeId.ToString());
      nextItemTransform.Find("ItemIcon").GetComponent<UI2DSprite>().sprite2D = Item.FindSprite(nextItemType, nextMaster.Item.ChildMasterId, nextMaster.Item.Params);
    }
    ItemType itemType = (ItemType)System.Enum.Parse(typeof(ItemType), item.Master.Item.TypeId.ToString());
    getItemTransform.Find("ItemIcon").GetComponent<UI2DSprite>().sprite2D = Item.FindSprite(itemType, item.Master.Item.ChildMasterId, item.Master.Item.Params);
    // The first story scene is shown together with the full entrance tweens. The face position
    // from its position model is applied only here, so later scenes keep that first position.
    int sceneIndex = 0;
    LoginBonusStory story = item.StoryList[sceneIndex++];
    balloonLabel.text = story.Text;
    bodySprite.sprite2D = story.Image;
    faceSprite.sprite2D = story.FaceImage;
    Story.CharacterPositionModel characterModel = story.ImagePositionModel;
    faceSprite.transform.localPosition = characterModel.positionData.facePosition;
    faceSprite.MakePixelPerfect();
    string previousVoiceId = null;
    // Stops the voice recorded by getPlayVoice, if any, so a tap does not let two voices overlap.
    System.Action stopPreviousVoice = () => {
      if (previousVoiceId != null) {
        AudioService.Instance.StopVoice(previousVoiceId);
      }
    };
    System.Func<string, IObservable<UniRx.Unit>> getPlayVoice = (string name) => {
      // Plays the voice when subscribed and completes at once, so WhenAll never waits for the
      // voice to end. The id is recorded so that the next tap can stop it.
      return Observable.Create<UniRx.Unit>(observer => {
        previousVoiceId = name;
        AudioService.Instance.PlayVoice(name);
        observer.OnCompleted();
        return null;
      });
    };
    transform.gameObject.SetActive(true);
    getItemTransform.gameObject.SetActive(true);
    // Only the current reward panel starts visible; the next reward panel appears in later scenes.
    nextItemTransform.gameObject.SetActive(false);
    balloonTransform.gameObject.SetActive(true);
    var actorTween = actorTransform.GetComponent<UITweener>();
    var getItemTween = getItemTransform.GetComponent<UITweener>();
    var nextItemTween = nextItemTransform.GetComponent<UITweener>();
    var balloonTween = balloonTransform.GetComponent<UITweener>();
    var overlayTween = transform.Find("overlay").GetComponent<UITweener>();
    actorTween.ResetToBeginning();
    getItemTween.ResetToBeginning();
    balloonTween.ResetToBeginning();
    overlayTween.ResetToBeginning();
    var observableList = new List<IObservable<UniRx.Unit>> {
      actorTween.PlayOnceAsObservable(),
      getItemTween.PlayOnceAsObservable(),
      balloonTween.PlayOnceAsObservable(),
      overlayTween.PlayOnceAsObservable()
    };
    if (story.VoiceId != null) {
      observableList.Add(getPlayVoice(story.VoiceId));
    }
    yield return Observable.WhenAll(observableList.ToArray()).StartAsCoroutine();
    // Each remaining scene waits for a tap, stops the previous voice and replays the balloon tween
    // with the new text and images. For Normal campaigns, the get-item panel is also swapped for
    // the next-item panel.
    while (sceneIndex < item.StoryList.Count) {
      yield return this.UpdateAsObservable().Where(_ => Input.GetMouseButtonDown(0)).First().StartAsCoroutine();
      stopPreviousVoice();
      observableList.Clear();
      observableList.Add(balloonTween.PlayOnceAsObservable());
      balloonTween.ResetToBeginning();
      if (item.Campaign.BonusType == LoginBonusType.Normal) {
        getItemTween.gameObject.SetActive(false);
        nextItemTween.gameObject.SetActive(true);
        observableList.Add(nextItemTween.PlayOnceAsObservable());
        nextItemTween.ResetToBeginning();
      }
      story = item.StoryList[sceneIndex++];
      balloonLabel.text = story.Text;
      bodySprite.sprite2D = story.Image;
      faceSprite.sprite2D = story.FaceImage;
      if (story.VoiceId != null) {
        observableList.Add(getPlayVoice(story.VoiceId));
      }
      yield return Observable.WhenAll(observableList.ToArray()).StartAsCoroutine();
    }
    // One final tap ends the sequence and stops the last voice.
    yield return this.UpdateAsObservable().Where(_ => Input.GetMouseButtonDown(0)).First().StartAsCoroutine();
    stopPreviousVoice();
  }

  /// <summary>
  /// おこづかい準備
  /// </summary>
  public void PreparePoolBonus() {
    // Polls the pool bonus status every 5 s and merges it with local pushes. DistinctUntilChanged
    // redraws only on a change: two polls in a row that both read Receivable cause one
    // UpdatePoolBonus, and a push equal to the last value causes none.
    IObservable<long> check = Observable.Interval(System.TimeSpan.FromSeconds(POOL_BONUS_STATUS_CHECK_SPAN));
    Observable.Merge(check.Select(_ => UserService.Instance.PoolBonus.Status), onPoolBonusStatusChange.AsObservable()).DistinctUntilChanged().Subscribe(_ => {
      UpdatePoolBonus();
    }).AddTo(eventResources);
    // Includes inactive buttons, so both the idle and the get variants route their clicks to
    // OnPoolBonusClick.
    UIButton[] buttonArray = PoolBonusTransform.GetComponentsInChildren<UIButton>(true);
    Observable.Merge(buttonArray.Select(button => { return button.OnClickAsObservable(); })).Subscribe(_ => {
      OnPoolBonusClick();
    }).AddTo(eventResources);
    // Gives the first status at once, since the interval's first tick comes only after 5 s; as the
    // first value it always passes DistinctUntilChanged.
    onPoolBonusStatusChange.OnNext(UserService.Instance.PoolBonus.Status);
  }

  /// <summary>
  /// おこづかいクリック
  /// </summary>
  public void OnPoolBonusClick() {
    // Any state other than Nothing sends the receive request. Coin and medal entries are added
    // only for positive amounts. In the Nothing state, the balloon is prepared against the
    // PoolBonus transform instead.
    if (UserService.Instance.PoolBonus.Status != PoolBonusState.Nothing) {
      API.Requester.StartWith(new API.ReceivePoolBonusRequest()).Done(res => {
        var response = res as API.ReceivePoolBonusResponse;
        var items = new List<Item>();
        if (response.Zeru > 0) {
          items.Add(Item.CreateCoin(response.Zeru));
        }
        if (response.Medal > 0) {
          items.Add(Item.CreateMedal(response.Medal));
        }
        // Buttons are disabled while the popup is open; Always re-enables them whether Open
        // resolves or fails.
        Page.manager.DisableAllButtons();
        UserService.Instance.UpdateFromResponse(response.Updates);
        UserService.Instance.UpdateItemsFromResponses(response.Items);
        SoundEffect.PlaySE(AudioService.Instance, SoundEffect.Key.GetItem);
        PoolBonusPopup.Instance.Open(items).Done(() => {
          UserService.Instance.PreparePoolBonus(response);
          // Pushing the new status through the subject redraws the pool bonus immediately instead
          // of waiting for the next 5 s poll.
          onPoolBonusStatusChange.OnNext(UserService.Instance.PoolBonus.Status);
        }).Always(() => {
          Page.manager.EnableOtherButtons("1_Home");
        });
      });
    } else {
      PoolBonusBalloon.Prepare(PoolBonusTransform);
    }
  }

  /// <summary>
  /// おこづかい更新
  /// </summary>
  public void UpdatePoolBonus() {
    PoolBonus poolBonus = UserService.Instance.PoolBonus;
    PoolBonusState poolBonusState = poolBonus.Status;
    Animator animator = PoolBonusAnimationTransform.GetComponent<Animator>();
    Transform poolBonusTransform = PoolBonusAnimationTransform.Find("PoolBonus");
    Transform poolBonusGetTransform = PoolBonusAnimationTransform.Find("PoolBonusGet");
    Transform poolBonusButtonTransform = PoolBonusTransform.Find("PoolBonus");
    Transform poolBonusGetButtonTransform = PoolBonusTransform.Find("PoolBonusGet");
    Transform levelTransform = null;
    // Nothing and Receivable share the idle "PoolBonus" animation, with the present marker shown
    // only for Receivable. Every other state switches both the button and the animation object to
    // the "PoolBonusGet" variant and plays "PoolBonus2".
    if (poolBonusState == PoolBonusState.Nothing || poolBonusState == PoolBonusState.Receivable) {
      poolBonusButtonTransform.gameObject.SetActive(true);
      poolBonusGetButtonTransform.gameObject.SetActive(false);
      poolBonusTransform.gameObject.SetActive(true);
      poolBonusGetTransform.gameObject.SetActive(false);
      Transform unitTransform = poolBonusTransform.Find("Unit1");
      Transform presentTransform = unitTransform.Find("Present");
      presentTransform.gameObject.SetActive(poolBonusState == PoolBonusState.Receivable);
      animator.Play("PoolBonus");
      levelTransform = unitTransform;
    } else {
      poolBonusButtonTransform.gameObject.SetActive(false);
      poolBonusGetButtonTransform.gameObject.SetActive(true);
      poolBonusTransform.gameObject.SetActive(false);
      poolBonusGetTransform.gameObject.SetActive(true);
      animator.Play("PoolBonus2");
      levelTransform = poolBonusGetTransform;
    }
    // Enumerable.Range(2, 2) yields 2 and 3. Each LvN effect is active when N ≤ MotionType, so
    // MotionType 2 shows Lv2 only, 3 shows both, and 1 shows neither. Missing LvN children are
    // skipped.
    foreach(int i in Enumerable.Range(2, 2)) {
      Transform effectTransform = levelTransform.Find(string.Format("Lv{0}", i));
      if (effectTransform != null) {
        effectTransform.gameObject.SetActive(i <= poolBonus.MotionType);
      }
    }
  }

  /// <summary>
  /// ログウインドウの準備
  /// </summary>
  private void PrepareLog() {
    Transform logTransform = GameObject.Find("L1").transform.Find("MyPagePanelWrapper/MyPagePanel/MyPage/Log");
    // The log's subscriptions are tied to eventResources, so they end in Teardown with the rest.
    manager.PrepareLog(logTransform, eventResources);
  }

  /// <summary>
  /// バッジ準備
  /// </summary>
  private void PrepareBadge() {
    // Draws once immediately, because Interval's first tick comes only after one
    // BADGE_STATUS_CHECK_SPAN, then repeats on every tick until eventResources is disposed.
    UpdateBadge();
    Observable.Interval(System.TimeSpan.FromSeconds(Page.BADGE_STATUS_CHECK_SPAN))
      .Subscribe(_ => UpdateBadge())
      .AddTo(eventResources);
  }

  /// <summary>
  /// バッジ更新
  /// </summary>
  public void UpdateBadge() {
    // Information and mission use on/off flags, while present and start mission show counts; the
    // friend letter appears when the application count is above zero.
    InformationBadge.SetActive(UserService.Instance.Badge.IsNewInformation);
    MissionBadge.SetActive(UserService.Instance.Badge.IsNotifyMission);
    PresentBadge.Count = UserService.Instance.Badge.PresentCount;
    FriendApplicationBadge.gameObject.SetActive(UserService.Instance.Badge.NewFriendApplicationCount > 0);
    StartMissionBadge.Count = UserService.Instance.Badge.StartDashAchievementCount;
  }

  /// <summary>
  /// OnDestroy
  /// </summary>
  void OnDestroy() {
    // Covers a destroy that happens without Teardown; after Teardown the field is null, so the set
    // is not disposed twice.
    if (eventResources != null) {
      eventResources.Dispose();
    }
  }
}
