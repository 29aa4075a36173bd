/*
 * Runs the footer of the guild battle screen. It slides the footer in and out, shows the player's
 * BP, and picks one of three battle-button looks. It also shows the ability gauge and button tint,
 * and runs the server flows behind its buttons. Prepare must run first: it wires the throttled
 * click streams and sets IsPrepared, which gates Update and UpdateView. Clicks mostly lead to
 * confirm popups whose Done callbacks start coroutines; these show a communication loading screen,
 * await service calls, hide it and refresh the UI through GuildBattleManager.
 */
using System;
using System.Collections;
using UniRx;
using UnityEngine;

public class GuildBattleFooter : GuildBattleUIBase
{
    [SerializeField] private UIButton battleButton;
    [SerializeField] private GameObject battleButtonNormalRoot;
    [SerializeField] private GameObject battleButtonFeverRoot;
    [SerializeField] private GameObject battleButtonRecoveryRoot;
    [SerializeField] private UILabel bpLabel;
    [SerializeField] private UISprite bpGaugeSprite;
    [SerializeField] private UIButton logButton;
    [SerializeField] private UILabel logButtonLabel;
    [SerializeField] private UIButton homeButton;
    [SerializeField] private UIButton abilityButton;
    [SerializeField] private UI2DSprite abilityIcon;
    [SerializeField] private UISprite abilityOverlay;
    [SerializeField] private UISprite abilityButtonOverlay;
    [SerializeField] private UISprite abilityButtonFrame;
    [SerializeField] private UIButton detailButton;
    [SerializeField] private GuildBattleDifficultySelector difficultySelector;

    /// <summary>
    /// Local y positions the footer tweens between in SetView; HIDE_POSITION sits lower so the
    /// footer is off screen.
    /// </summary>
    private readonly float HIDE_POSITION = -900;
    private readonly float VIEW_POSITION = -569;
    private readonly float TWEEN_TIME = 0.3f;
    private readonly float BP_GAUGE_MIN_POS_Y = -80;
    private readonly Color ABILITY_BUTTON_FRAME_ACTIVE_TINT_COLOR = Color.white;
    /// <summary>
    /// Dimmed grey tint for the ability button frame when an ability is usable but its gauge is not
    /// yet full.
    /// </summary>
    private readonly Color ABILITY_BUTTON_FRAME_INACTIVE_TINT_COLOR = new Color(0.2968f, 0.2968f, 0.2968f, 1);
    
    public UIButton BattleButton { get { return battleButton; } }
    public GameObject BattleButtonNormalRoot { get { return battleButtonNormalRoot; } }
    public GameObject BattleButtonFeverRoot { get { return battleButtonFeverRoot; } }
    public GameObject BattleButtonRecoveryRoot { get { return battleButtonRecoveryRoot; } }
    public UILabel BPLabel { get { return bpLabel; } }
    public UISprite BPGaugeSprite { get { return bpGaugeSprite; } }
    public UIButton LogButton { get { return logButton; } }
    public UILabel LogButtonLabel { get { return logButtonLabel; } }
    public UIButton HomeButton { get { return homeButton; } }
    public UIButton AbilityButton { get { return abilityButton; } }
    public UI2DSprite AbilityIcon { get { return abilityIcon; } }
    public UISprite AbilityOverlay { get { return abilityOverlay; } }
    public UISprite AbilityButtonOverlay { get { return abilityButtonOverlay; } }
    public UISprite AbilityButtonFrame { get { return abilityButtonFrame; } }
    public UIButton DetailButton { get { return detailButton; } }
    public GuildBattleDifficultySelector DifficultySelector { get { return difficultySelector; } }

    /// <summary>
    /// Handle of the last detail-button run, kept so a new click or Prepare/Teardown can stop it
    /// before another starts.
    /// </summary>
    private Coroutine onClickDetailButtonCoroutine;
    
    /// <summary>
    /// Handle of the last BP-recovery run; StopCureBPCoroutine clears it so StopCoroutine is only
    /// called on a started handle.
    /// </summary>
    private Coroutine cureBPCoroutine;

    /// <summary>
    /// Handle of the last ability-use run, replaced whenever a new one is started.
    /// </summary>
    private Coroutine useAbilityCoroutine;

    /// <summary>
    /// Stays false until Prepare, so Update and UpdateView do nothing before the selector and
    /// buttons are wired.
    /// </summary>
    private bool IsPrepared = false;

    /// <summary>
    /// The three battle-button looks; SwitchBattleButton keeps exactly one of their roots active.
    /// </summary>
    private enum BattleButtonType
    {
        Normal,
        Fever,
        Recovery
    }

    /// <summary>
    /// Prepares the difficulty selector, subscribes the buttons, and stops any detail or
    /// BP-recovery run left over before enabling per-frame updates.
    /// </summary>
    public void Prepare()
    {
        DifficultySelector.Prepare();
        PrepareButtons();

        StopClickDetailButtonCoroutine();

        StopCureBPCoroutine();

        IsPrepared = true;
    }

    private void PrepareButtons()
    {
        // ThrottleFirst passes the first click and drops any others within half a second, so a
        // double tap cannot open two popups. AddTo(this) ends the subscription when this
        // component's GameObject is destroyed.
        BattleButton
            .OnClickAsObservable()
            .ThrottleFirst(TimeSpan.FromSeconds(0.5f))
            .Subscribe(_ =>
            {
                OnClickBattleButton();
            })
            .AddTo(this);
        // -- 操作段取り --
        LogButton
            .OnClickAsObservable()
            .ThrottleFirst(TimeSpan.FromSeconds(0.5f))
            .Subscribe(_ =>
            {
                UILayer.Log.Prepare();
            })
            .AddTo(this);

        AbilityButton
            .OnClickAsObservable()
            .ThrottleFirst(TimeSpan.FromSeconds(0.5f))
            .Subscribe(_ =>
            {
                OnAblityButtonClick();
            })
            .AddTo(this);

        HomeButton
        .OnClickAsObservable()
        .ThrottleFirst(TimeSpan.FromSeconds(0.5f))
        .Subscribe(_ =>
        {
            // Hands control to the guild battle controller to switch to the my-page view.
            GuildBattleManager.GetController().SwitchMyPage();
        })
        .AddTo(this);

        DetailButton
        .OnClickAsObservable()
        .ThrottleFirst(TimeSpan.FromSeconds(0.5f))
        .Subscribe(_ =>
        {
            StartClickDetailButtonCoroutine();
        })
        .AddTo(this);


        // -- 操作段取り終了 --
    }

    /// <summary>
    /// Stops the detail and BP-recovery coroutines so their popups and loading screen do not act
    /// after the footer is torn down.
    /// </summary>
    public void Teardown()
    {
        StopClickDetailButtonCoroutine();
        StopCureBPCoroutine();
    }

    public void SetView(bool view, float delay = 0.0f)
    {
        // Moves only local y, with easeInBack, over TWEEN_TIME seconds after the optional delay.
        float positionY = view ? VIEW_POSITION : HIDE_POSITION;
        iTween.MoveTo(
            gameObject,
            iTween.Hash(
                "time",
                TWEEN_TIME,
                "y",
                positionY,
                "easeType",
                iTween.EaseType.easeInBack,
                "islocal",
                true,
                "delay",
                delay
                ));
    }

    public void Update()
    {
        // Refreshes the ability button overlay every frame once prepared, since ability
        // availability can change without a call into this class.
        if (!IsPrepared) { return; }
        UpdateAbilityButtonOverlay();
    }

    /// <summary>
    /// Not gated by IsPrepared. Turns progress into a 0–1 fraction: progress 30 of gauge 120 gives
    /// 0.25. A zero gauge yields 0 instead of dividing by zero.
    /// </summary>
    public void UpdateViewOnce()
    {
        GuildBattleUserAbilityData ability = SingletonMonoBehaviour<GuildBattle>.Instance.Information.UserInfo.UserAbility;

        float progressPercent = (ability.AbilityGauge != 0) ? ((float)ability.Progress / (float)ability.AbilityGauge) : 0.0f;
        SetAbilityGauge(progressPercent);
        SetAbilityIcon(ability.GetIcon());
        UpdateBattleButton();
    }

    public void UpdateView()
    {
        if (!IsPrepared) { return; }

        // BP
        var user = SingletonMonoBehaviour<UserService>.Instance.Player;
        // Shows current/max BP, then the BP cost on the difficulty selector, then picks the
        // battle-button look from both.
        SetBPLabel(user.BattlePoint, user.MaxBattlePoint);

        // 必要BP
        int necessityBP = SingletonMonoBehaviour<GuildBattle>.Instance.Fetch.NecessityBp;
        DifficultySelector.SetBPLabel(necessityBP);

        // バトルボタン
        UpdateBattleButton();
    }

    public void SetActiveAbilityButton(bool active)
    {
        AbilityButton.isEnabled = active;
    }

    #region DetailButton

    /// <summary>
    /// Stops any earlier detail run first so only one request chain and one popup open are in
    /// flight.
    /// </summary>
    private void StartClickDetailButtonCoroutine()
    {
        StopClickDetailButtonCoroutine();
        onClickDetailButtonCoroutine = StartCoroutine(OnClickDetailButtonCoroutine());
    }

    private void StopClickDetailButtonCoroutine()
    {
        if (null == onClickDetailButtonCoroutine) { return; }

        StopCoroutine(onClickDetailButtonCoroutine);
        onClickDetailButtonCoroutine = null;
    }

    /// <summary>
    /// Requests the detail data, then fetches its asset bundles, in that order. Only after both
    /// finish is the loading screen hidden and the detail popup opened.
    /// </summary>
    private IEnumerator OnClickDetailButtonCoroutine()
    {
        var loadingManager = SingletonMonoBehaviour<LoadingManager>.Instance;
        var service = SingletonMonoBehaviour<GuildBattleService>.Instance;
        loadingManager.Show(LoadingType.Communication);
        yield return service.RequestBattleDetailInformations().ToYieldInstruction();
        yield return service.FetchGuildBattleDetailAssetBundles().ToYieldInstruction();
        loadingManager.Hide();
        GuildBattleDetailPopup.Instance.Open();
    }

    #endregion

    #region BattleButton

    /// <summary>
    /// Picks the look in priority order. A cost of 0 or less shows Fever whatever the BP. Otherwise
    /// a cost of 10 with 8 BP shows Recovery, and with 10 BP shows Normal because the check is
    /// inclusive.
    /// </summary>
    private void UpdateBattleButton()
    {
        int necessityBP = SingletonMonoBehaviour<GuildBattle>.Instance.Fetch.NecessityBp;

        // BP計算全無料の可能性あり
        if (necessityBP <= 0)
        {
            SwitchBattleButton(BattleButtonType.Fever);
            return;
        }

        // BP
        int bp = SingletonMonoBehaviour<UserService>.Instance.Player.BattlePoint;
        if (!IsEnoughBP(bp))
        {
            SwitchBattleButton(BattleButtonType.Recovery);
            return;
        }

        SwitchBattleButton(BattleButtonType.Normal);
    }

    private void SwitchBattleButton(BattleButtonType type)
    {
        switch (type)
        {
            case BattleButtonType.Normal:
                BattleButtonNormalRoot.SetActive(true);
                BattleButtonFeverRoot.SetActive(false);
                BattleButtonRecoveryRoot.SetActive(false);
                break;
            case BattleButtonType.Fever:
                BattleButtonNormalRoot.SetActive(false);
                BattleButtonFeverRoot.SetActive(true);
                BattleButtonRecoveryRoot.SetActive(false);
                break;
            case BattleButtonType.Recovery:
                BattleButtonNormalRoot.SetActive(false);
                BattleButtonFeverRoot.SetActive(false);
                BattleButtonRecoveryRoot.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// Checks BP before the area, so a player short on BP gets the recovery offer even with no area
    /// chosen. Only when both pass is the sortie confirmation shown.
    /// </summary>
    private void OnClickBattleButton()
    {
        int nowBP = SingletonMonoBehaviour<UserService>.Instance.Player.BattlePoint;

        // BP足りているかチェック
        if (!IsEnoughBP(nowBP))
        {
            ShowShortageBPPopup();
            return;
        }

        // エリア選択しているかチェック
        if (SingletonMonoBehaviour<GuildBattle>.Instance.CurrentSelectArea == GuildBattle.AreaType.None) {
            Popup.Instance.Message("拠点を選択してください");
            return;
        }

        // 戦闘開始モーダル出す
        ShowBattleConfirmPopup();
    }

    private void ShowBattleConfirmPopup()
    {
        // -- エリア名・戦闘難易度名 --
        string areaName = "拠点"
            + SingletonMonoBehaviour<GuildBattle>.Instance.GetAreaName(SingletonMonoBehaviour<GuildBattle>.Instance.CurrentSelectArea);
        var difficulty = SingletonMonoBehaviour<GuildBattle>.Instance.CurrentDifficulty;
        string difficultyName
            = SingletonMonoBehaviour<GuildBattle>.Instance.GetDifficultyName(difficulty);
        string message = string.Format(
            "{0}({1})に出撃しますか\n（消費 {2}BP / 現在 {3}BP）",
            areaName,
            difficultyName,
            SingletonMonoBehaviour<GuildBattle>.Instance.Fetch.NecessityBp,
            SingletonMonoBehaviour<UserService>.Instance.Player.BattlePoint);
        Popup.Instance.Confirm(message).Done(() => {
            // The battle start coroutine is not stored, so it runs independently of the three
            // tracked coroutines.
            StartCoroutine(BattleStartCoroutine());
        });
    }
    #endregion

    #region BP

    /// <summary>
    /// Inclusive comparison: BP equal to the cost counts as enough, and any non-negative BP is
    /// enough when the cost is 0 or less.
    /// </summary>
    private bool IsEnoughBP(int nowBP)
    {
        return nowBP >= SingletonMonoBehaviour<GuildBattle>.Instance.Fetch.NecessityBp;
    }

    private void ShowShortageBPPopup()
    {
        // BP足りません
        string message = string.Format(
            SingletonMonoBehaviour<GuildBattle>.Instance.ConstData.BPData.CureBpMessage,
            SingletonMonoBehaviour<UserService>.Instance.Player.Wallet.Count
            );
            Popup.Instance.Confirm(message, "BP回復")
            .Done(() =>
            {
                StartCureBPCoroutine();
            });
    }

    private void StartCureBPCoroutine()
    {
        StopCureBPCoroutine();
        cureBPCoroutine = StartCoroutine(CureBPCoroutine());
    }

    private void StopCureBPCoroutine()
    {
        if (null == cureBPCoroutine) { return; }

        StopCoroutine(cureBPCoroutine);
        cureBPCoroutine = null;
    }

    /// <summary>
    /// Requests BP recovery. Error code 1001 opens a prompt offering the shop page; other codes get
    /// no popup here. After the request yields, the UI is refreshed and the loading screen hidden.
    /// </summary>
    private IEnumerator CureBPCoroutine()
    {
        var loadingManager = SingletonMonoBehaviour<LoadingManager>.Instance;
        var service = SingletonMonoBehaviour<GuildBattleService>.Instance;
        loadingManager.Show(LoadingType.Communication);

        yield return service.RequestCureBattlePoint(err => {
            if (err.Code == 1001) {
                Popup.Instance.Confirm("ルナストーンが不足しています\nショップへ行きますか?")
                .Done(() =>
                {
                    GuildBattleManager.GetController().SwitchShopPage();
                });
            }
        }).ToYieldInstruction();

        this.GuildBattleManager.UpdateUIWhenCureBP();
        loadingManager.Hide();
    }
    #endregion

    #region Ability

    /// <summary>
    /// Checks run in order. An unequipped ability gets a message. An unfilled gauge or a
    /// server-side unavailable ability returns silently. Only then is the player asked to confirm
    /// use.
    /// </summary>
    private void OnAblityButtonClick()
    {
        // 装着してなかったらメッセージ出して終わり
        GuildBattleUserAbilityData ability = SingletonMonoBehaviour<GuildBattle>.Instance.Information.UserInfo.UserAbility;
        if (!ability.IsEquipped)
        {
            Popup.Instance.Message("現在ギルドアビリティを装着していません");
            return;
        }

        // ゲージがたまってなかったら終わり
        if (!ability.IsEnoughGauge) { return; }

        // 発動できなければ終了
        if (!SingletonMonoBehaviour<GuildBattle>.Instance.Fetch.UserAbility.IsAvailable) { return; }

        Popup.Instance.Confirm(string.Format(
                "{0}(Lv{1})を発動しますか?",
                ability.Name,
                ability.Level))
            .Done(() => {
                StartUseAbilityCoroutine();
            });
    }

    private void StartUseAbilityCoroutine()
    {
        StopUseAbilityCoroutine();
        useAbilityCoroutine = StartCoroutine(UseAbilityCoroutine());
    }

    private void StopUseAbilityCoroutine()
    {
        if (null == useAbilityCoroutine) { return; }

        StopCoroutine(useAbilityCoroutine);
        useAbilityCoroutine = null;
    }

    /// <summary>
    /// Sends the use request, hides the loading screen, then resets the local gauge progress before
    /// refreshing the UI. The reset is local, so it does not wait on a fresh fetch.
    /// </summary>
    private IEnumerator UseAbilityCoroutine()
    {
        var loadingManager = SingletonMonoBehaviour<LoadingManager>.Instance;
        var service = SingletonMonoBehaviour<GuildBattleService>.Instance;
        loadingManager.Show(LoadingType.Communication);
        yield return service.RequestBattleUseAbility().ToYieldInstruction();
        loadingManager.Hide();

        SingletonMonoBehaviour<GuildBattle>.Instance.Information.UserInfo.UserAbility.ResetProgress();
        this.GuildBattleManager.UpdateUIWhenUseAbility();
    }

    #endregion

    #region Battle

    /// <summary>
    /// Stops the service's subscription before requesting a battle start. The request's errors do
    /// not throw; they are checked through HasError.
    /// </summary>
    private IEnumerator BattleStartCoroutine()
    {
        var loadingManager = SingletonMonoBehaviour<LoadingManager>.Instance;
        var service = SingletonMonoBehaviour<GuildBattleService>.Instance;
        loadingManager.Show(LoadingType.Communication);
        service.StopSubscribe(); // NOTE: 止めないとすぐにリスポーン時間が来てサブスクライブされてしまうので一旦ここで止める
        var request = new API.BattleStartRequest();
        // Area and difficulty enum values are sent as their integer ids, together with the battle
        // id from the latest fetch.
        request.BaseId = (int)SingletonMonoBehaviour<GuildBattle>.Instance.CurrentSelectArea;
        request.DifficultId = (int)SingletonMonoBehaviour<GuildBattle>.Instance.CurrentDifficulty;
        request.BattleId = SingletonMonoBehaviour<GuildBattle>.Instance.Fetch.BattleId;
        var requestEnumerator = API.Requester.StartWithAsObservable<API.BattleStartResponse>(request).ToYieldInstruction(false);
        yield return requestEnumerator;

        loadingManager.Hide();
        if (requestEnumerator.HasError) {
            // On error the subscription is resumed and the coroutine ends with the footer still
            // shown.
            service.StartSubscribe(); // NOTE: バトルに進まないので再開する
            yield break;
        }
        var response = requestEnumerator.Result;
        // On success the user's updates, units, party and ailments are stored before
        // QuestStartHelper switches to the battle with the same request and response.
        SingletonMonoBehaviour<UserService>.Instance.UpdateFromResponse(response.Updates);
        SingletonMonoBehaviour<UserService>.Instance.UpdateUnitsFromResponses(response.Units);
        SingletonMonoBehaviour<UserService>.Instance.UpdateGuildBattleParty(response.Party);
        SingletonMonoBehaviour<UserService>.Instance.UpdateAilments(response.Ailments);
        QuestStartHelper.SwitchBattle(request, response);
    }

    #endregion

    public void SetLogButtonLabel(string text)
    {
        LogButtonLabel.text = text;
    }

    private void SetBPLabel(int nowBP, int maxBP) {
        // Shows BP as current over maximum, e.g. 12 and 50 give "12/50".
        BPLabel.text = nowBP + "/" + maxBP;
    }

    private void SetAbilityGauge(float percent)
    {
        // The overlay covers the unfilled part, so its fill is the inverse: 25% progress gives a
        // fillAmount of 0.75.
        AbilityOverlay.fillAmount = 1.0f - percent;
    }

    private void SetAbilityIcon(string sprite)
    {
        AbilityIcon.sprite2D = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite(sprite);
    }

    /// <summary>
    /// An unequipped or unavailable ability shows the overlay with a white frame. An available one
    /// hides the overlay and dims the frame until the gauge is full.
    /// </summary>
    private void UpdateAbilityButtonOverlay()
    {
        GuildBattleUserAbilityData ability = SingletonMonoBehaviour<GuildBattle>.Instance.Information.UserInfo.UserAbility;
        if (!ability.IsEquipped)
        {
            AbilityButtonOverlay.gameObject.SetActive(true);
            AbilityButtonFrame.color = ABILITY_BUTTON_FRAME_ACTIVE_TINT_COLOR;
            return;
        }

        GuildBattleUserAbilityFetchData fetchAbility = SingletonMonoBehaviour<GuildBattle>.Instance.Fetch.UserAbility;
        if (!fetchAbility.IsAvailable)
        {
            AbilityButtonOverlay.gameObject.SetActive(true);
            AbilityButtonFrame.color = ABILITY_BUTTON_FRAME_ACTIVE_TINT_COLOR;
            return;
        }

        AbilityButtonOverlay.gameObject.SetActive(false);
        AbilityButtonFrame.color
            = ability.IsEnoughGauge ? ABILITY_BUTTON_FRAME_ACTIVE_TINT_COLOR : ABILITY_BUTTON_FRAME_INACTIVE_TINT_COLOR;
    }

}
