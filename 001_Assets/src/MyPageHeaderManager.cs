/*
 * Shows the player's name, rank, experience, stamina, coins and wallet count in the my-page
 * header. Prepare caches the child labels and sliders, subscribes the update methods to the
 * player's change delegates, and calls EmitPropertyCallbacks. It then sets isPrepare, which starts
 * the once-per-second stamina refresh in Update. On each tick, the header either shows full
 * stamina and hides the countdown, or shows the time left until the next recovery and calls
 * EmitStaminaCallbacks again. OnDestroy removes every delegate that Prepare added.
 */
using UnityEngine;
using API;

public class MyPageHeaderManager : MonoBehaviour
{
    UILabel nameLabel;
    UILabel rankNumberLabel;
    UILabel expNextLabel;
    UISlider expSlider;
    UISlider generalStaminaSlider;
    UISlider overflowStaminaSlider;
    UILabel coinLabel;
    UILabel stoneLabel;
    /// <summary>
    /// Uses NGUI's RealTime, so the one-second refresh keeps running even when Time.timeScale is
    /// changed.
    /// </summary>
    float intervalTime = 0.0f;
    /// <summary>
    /// Stays false until Prepare finishes, so Update never reaches the cached sliders before they
    /// are assigned.
    /// </summary>
    bool isPrepare = false;

    Transform staminaRestTransform;
    public Transform StaminaRestTransform
    {
        // Looked up on first use and cached afterwards, so these properties work even before
        // Prepare runs.
        get { return staminaRestTransform ?? (staminaRestTransform = transform.Find("Stamina/Rest")); }
    }
    UILabel staminaLabel;
    public UILabel StaminaLabel
    {
        get { return staminaLabel ?? (staminaLabel = transform.Find("Stamina/StaminaNumber").GetComponent<UILabel>()); }
    }
    UILabel staminaRestLabel;
    public UILabel StaminaRestLabel
    {
        get { return staminaRestLabel ?? (staminaRestLabel = StaminaRestTransform.GetComponent<UILabel>()); }
    }

    void Update()
    {
        if (isPrepare == false)
            return;

        intervalTime += RealTime.deltaTime;

        // The timer resets to 0 instead of subtracting one second, so any fraction past the second
        // is dropped. For example, 1.02 s triggers a refresh and the next count starts again from
        // 0.
        if (intervalTime >= 1.0f)
        {
            UpdateStaminaDisplay();
            intervalTime = 0;
        }
    }

    public void Prepare()
    {
        // The cache must be filled before subscribing, because the handlers write to these fields
        // as soon as the callbacks are emitted.
        PrepareComponentCache();

        var player = UserService.Instance.Player;

        player.nameDelegate += UpdateName;
        player.rankeDelegate += UpdateRank;
        player.expDelegate += UpdateExp;
        player.staminaDelegate += UpdateStamina;
        player.coinDelegate += UpdateCoin;
        player.walletDelegate += UpdateStone;

        // Called after subscribing, so the handlers just added receive these callbacks.
        player.EmitPropertyCallbacks();

        isPrepare = true;
    }

    private void PrepareComponentCache()
    {
        this.nameLabel = transform.Find("Name").GetComponent<UILabel>();
        this.rankNumberLabel = transform.Find("Rank/Number").GetComponent<UILabel>();
        this.expNextLabel = transform.Find("Exp/Next").GetComponent<UILabel>();
        this.expSlider = transform.Find("Exp/Slider").GetComponent<UISlider>();
        this.generalStaminaSlider = transform.Find("Stamina/Slider").GetComponent<UISlider>();
        this.overflowStaminaSlider = transform.Find("Stamina/OverflowSlider").GetComponent<UISlider>();
        this.coinLabel = transform.Find("RightBG/Mira").GetComponent<UILabel>();
        this.stoneLabel = transform.Find("RightBG/LunaStone").GetComponent<UILabel>();
    }

    private void UpdateName(string name)
    {
        this.nameLabel.text = name;
    }

    private void UpdateRank(int rank)
    {
        this.rankNumberLabel.text = rank.ToString();
    }

    private void UpdateExp(int exp)
    {
        // The slider shows progress toward NextExp, and the label shows what remains. For example,
        // exp 300 with NextExp 1000 gives a slider value of 0.3 and a remaining 700, formatted
        // with delimiters.
        var nextExp = UserService.Instance.Player.NextExp;
        var expRatio = (float)exp / (float)nextExp;

        this.expSlider.value = expRatio;
        this.expNextLabel.text = string.Format("次ランクまで{0}", (nextExp - exp).NumberWithDelimiter());
    }

    /// <summary>
    /// The stamina argument is not used; the current and maximum values are read from the player
    /// instead.
    /// </summary>
    private void UpdateStamina(int stamina)
    {
        var player = UserService.Instance.Player;
        var maxStamina = player.MaxStamina;
        var currentStamina = player.CurrentStamina;

        var currentFillStamina = currentStamina;
        var overflowStamina = 0;
        // Stamina above the maximum fills the main slider and puts the excess on the overflow
        // slider. For example, current 130 with max 100 gives the label "130/100", a main ratio of
        // 100/100 = 1.0, and an overflow ratio of 30/99 ≈ 0.303.
        if (currentStamina > maxStamina)
        {
            overflowStamina = currentStamina - maxStamina;
            currentFillStamina = maxStamina;
        }

        var staminaString = string.Format("{0}/{1}", currentStamina, maxStamina);

        this.StaminaLabel.text = staminaString;

        var currentStaminaRatio = (float)currentFillStamina / (float)maxStamina;
        var overflowStaminaRatio = (float)overflowStamina / (float)(maxStamina - 1);

        this.generalStaminaSlider.value = currentStaminaRatio;
        this.overflowStaminaSlider.value = overflowStaminaRatio;
    }

    private void UpdateCoin(int coin)
    {
        this.coinLabel.text = coin.NumberWithDelimiter();
    }

    private void UpdateStone(Wallet wallet)
    {
        this.stoneLabel.text = wallet.Count.NumberWithDelimiter();
    }

    private void UpdateStaminaDisplay()
    {
        var player = UserService.Instance.Player;

        if (player == null)
            return;

        // The full branch hides the countdown and computes the overflow slider with the same
        // formula as UpdateStamina.
        if (player.IsFullStamina)
        {
            string staminaString = string.Format("{0}/{1}", player.CurrentStamina, player.MaxStamina);
            StaminaLabel.text = staminaString;
            generalStaminaSlider.value = 1.0f;
            overflowStaminaSlider.value = (float)(player.CurrentStamina - player.MaxStamina) / (float)(player.MaxStamina - 1);
            StaminaRestTransform.gameObject.SetActive(false);
        }
        else
        {
            StaminaRestTransform.gameObject.SetActive(true);

            var now = TimeTools.NowServerTime;
            var updatedAt = player.StaminaUpdatedAt;
            var deltaSeconds = (now - updatedAt).TotalSeconds;
            // The modulo keeps the countdown within the current recovery cycle, even when several
            // cycles have passed. For example, with a 300-second cycle and 125 s elapsed, 300 −
            // 125 = 175 s remain, shown as 2:55.
            var remainingSeconds = User.STAMINA_RECOVERY_SECONDS - (int)(deltaSeconds % User.STAMINA_RECOVERY_SECONDS);
            var minutes = remainingSeconds / 60;
            var seconds = remainingSeconds - minutes * 60;
            var restTimeText = string.Format("回復まで{0}:{1:D2}", minutes, seconds);

            StaminaRestLabel.text = restTimeText;

            // While stamina is not full, this runs on every tick, so the subscribed stamina
            // handlers refresh the label and sliders as recovery progresses.
            player.EmitStaminaCallbacks();
        }
    }

    void OnDestroy()
    {
        // Removes every handler that Prepare added, so the player's delegates no longer point at
        // this destroyed header.
        SingletonMonoBehaviour<UserService>.InstanceWith(service =>
        {
            var player = service.Player;
            player.nameDelegate -= UpdateName;
            player.rankeDelegate -= UpdateRank;
            player.expDelegate -= UpdateExp;
            player.staminaDelegate -= UpdateStamina;
            player.coinDelegate -= UpdateCoin;
            player.walletDelegate -= UpdateStone;
        });

    }
}
