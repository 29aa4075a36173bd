/*
 * Runs the settings screen: it fills sliders, switches and selection buttons from the player's
 * stored configuration, applies some changes right away, and sends all values to the server when
 * the page closes. Prepare looks up the controls by hierarchy path and registers the sliding part.
 * It then loads the system voice list (fetched only once per component) and, after the asset
 * bundle is ready, fills the controls and slides them in. PrepareConfiguration has to run after
 * the fetch, because the voice selector is filled from systemVoiceList. Teardown builds an
 * UpdateConfigurationRequest from the control values without waiting for the reply. On success the
 * stored configuration is replaced and the audio volumes are re-applied.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using API;
using UniRx;

public class ConfigurationPage : Page
{
    /// <summary>
    /// Reference to the player's configuration, taken in PrepareConfiguration. The battle time
    /// scale drag handler uses it later to turn the slider value into a multiplier.
    /// </summary>
    private Configuration currentConfiguration;
    /// <summary>
    /// Stays null until the first fetch succeeds; once it is set, later calls to FetchRequestAsync
    /// skip the network request.
    /// </summary>
    private List<SystemVoiceResponse> systemVoiceList;

    [SerializeField] private Transform categorySoundTransform;
    [SerializeField] private Transform categoryBattleTransform;
    [SerializeField] private Transform categoryPushTransform;
    [SerializeField] private Transform categoryEnergyTransform;
    [SerializeField] private UISlider bgmSlider;
    [SerializeField] private UISlider soundSlider;
    [SerializeField] private UISlider voiceSlider;
    [SerializeField] private VoiceSelectPopupButton voiceSelectButton;
    [SerializeField] private BgmSelectPopupButton bgmSelectButton;
    [SerializeField] private BgmSelectPopupButton battleBgmSelectButton;
    [SerializeField] private SwitchButton autoBattleSwitchButton;
    [SerializeField] private SwitchButton autoSkillSwitchButton;
    [SerializeField] private SwitchButton autoSphereSwitchButton;
    [SerializeField] private SwitchButton reduceEffectSwitchButton;
    [SerializeField] private SwitchButton autoSpeedUpSwitchButton;
    [SerializeField] private SwitchButton skillCutinSwitchButton;
    [SerializeField] private SwitchButton autoSellSwitchButton;
    [SerializeField] public SwitchButton energySavingSwitchButton;
    [SerializeField] private SwitchButton staminaPushSwitchButton;
    [SerializeField] private SwitchButton poolPushSwitchButton;
    [SerializeField] private SwitchButton battle1PushSwitchButton;
    [SerializeField] private SwitchButton battle2PushSwitchButton;
    [SerializeField] private SwitchButton battle3PushSwitchButton;
    [SerializeField] private UISlider battleTimeScaleSlider;
    [SerializeField] private UILabel battleTimeScaleLabel;
    [SerializeField] private UISlider battleNotificationMinutesAgoSlider;
    [SerializeField] private UILabel battleNotificationMinutesAgoLabel;

	public override void Prepare()
	{
        // Paired with RestituteEnergy, which is called only after the fetch, the asset bundle load
        // and the slide-in have all finished.
        SingletonMonoBehaviour<PerformanceService>.Instance.WasteEnergy(this);
        UseSubHeader("設定");
        UseBGM(PageBgm.MyPage);
        UseBackground("MyPage/Common");

        // Controls must be cached before PrepareConfiguration reads and writes them inside the
        // nested callbacks.
        PrepareCache();
        PreparePart();
        // AddTo(this) ties the subscription to this component, so UniRx disposes it and stops the
        // fetch chain if the GameObject is destroyed first.
        FetchRequestAsync().Subscribe(_ =>
        {
            PrepareAssetBundle().Done(() =>
            {
                Enable();
                Prepared();
                PrepareConfiguration();
                SlideInAll().Done(() =>
                {
                    SingletonMonoBehaviour<PerformanceService>.Instance.RestituteEnergy(this);
                });
            });
        }).AddTo(this);
    }

	public override void Teardown()
	{
        // Runs before the slide-out and Disable, so the request captures the control values while
        // the page is still intact; the server reply arrives later through UpdateConfiguration's
        // callbacks.
        UpdateConfiguration();
        SlideOutAll().Done(()=> 
        {
            Disable();
        });
    }

    /// <summary>
    /// Every lookup uses a fixed Transform.Find path. If the hierarchy is renamed, Find returns
    /// null and the following GetComponent call throws.
    /// </summary>
    private void PrepareCache()
    {
        var grid = transform.Find("Tween/Scroll View/Grid");

        categorySoundTransform = grid.Find("CategorySound");
        categoryBattleTransform = grid.Find("CategoryBattle");
        categoryPushTransform = grid.Find("CategoryPush");
        categoryEnergyTransform = grid.Find("CategoryEnergy");

        //音
        bgmSlider = categorySoundTransform.Find("Grid/BGM/Slider").GetComponent<UISlider>();
        soundSlider = categorySoundTransform.Find("Grid/SE/Slider").GetComponent<UISlider>();
        voiceSlider = categorySoundTransform.Find("Grid/Voice/Slider").GetComponent<UISlider>();

        voiceSelectButton = categorySoundTransform.Find("Grid/VoiceSelect/Button").GetComponent<VoiceSelectPopupButton>();
        bgmSelectButton = categorySoundTransform.Find("Grid/BgmSelect/Button").GetComponent<BgmSelectPopupButton>();
        battleBgmSelectButton = categorySoundTransform.Find("Grid/BattleBgmSelect/Button").GetComponent<BgmSelectPopupButton>();

        //クエスト画面
        autoBattleSwitchButton = categoryBattleTransform.Find("Grid/Auto/Button/SwitchButton").GetComponent<SwitchButton>();
        battleTimeScaleSlider = categoryBattleTransform.Find("Grid/TimeScale/Slider").GetComponent<UISlider>();
        battleTimeScaleLabel = categoryBattleTransform.Find("Grid/TimeScale/ScaleLabel").GetComponent<UILabel>();

        autoSkillSwitchButton = categoryBattleTransform.Find("Grid/AutoSkill/Button/SwitchButton").GetComponent<SwitchButton>();
        autoSphereSwitchButton = categoryBattleTransform.Find("Grid/AutoSphere/Button/SwitchButton").GetComponent<SwitchButton>();
        reduceEffectSwitchButton = categoryBattleTransform.Find("Grid/Effect/Button/SwitchButton").GetComponent<SwitchButton>();
        autoSpeedUpSwitchButton = categoryBattleTransform.Find("Grid/Speed/Button/SwitchButton").GetComponent<SwitchButton>();
        skillCutinSwitchButton = categoryBattleTransform.Find("Grid/SkillCutin/Button/SwitchButton").GetComponent<SwitchButton>();
        autoSellSwitchButton = categoryBattleTransform.Find("Grid/AutoSell/Button/SwitchButton").GetComponent<SwitchButton>();

        //プッシュ通知(Push)
        staminaPushSwitchButton = categoryPushTransform.Find("Grid/AP/Button/SwitchButton").GetComponent<SwitchButton>();
        poolPushSwitchButton = categoryPushTransform.Find("Grid/Pool/Button/SwitchButton").GetComponent<SwitchButton>();
        battle1PushSwitchButton = categoryPushTransform.Find("Grid/Battle1/Button/SwitchButton").GetComponent<SwitchButton>();
        battle2PushSwitchButton = categoryPushTransform.Find("Grid/Battle2/Button/SwitchButton").GetComponent<SwitchButton>();
        battle3PushSwitchButton = categoryPushTransform.Find("Grid/Battle3/Button/SwitchButton").GetComponent<SwitchButton>();
        battleNotificationMinutesAgoSlider = categoryPushTransform.Find("Grid/BattleMinutesAgo/Slider").GetComponent<UISlider>();
        battleNotificationMinutesAgoLabel = categoryPushTransform.Find("Grid/BattleMinutesAgo/MinutesLabel").GetComponent<UILabel>();

        //省エネ
        energySavingSwitchButton = categoryEnergyTransform.Find("Grid/Energy/Button/SwitchButton").GetComponent<SwitchButton>();
    }

    private void PreparePart()
    {
        var tween = transform.Find("Tween").gameObject;
        // Both points are local offsets converted to world space with TransformPoint, so they
        // follow the page's own transform: one is 1000 units to the right of the page origin, the
        // other is the origin itself.
        AddPart(tween, transform.TransformPoint(new Vector3(1000f, 0f, 0f)), transform.TransformPoint(new Vector3(0f, 0f, 0f)));
    }

    private void PrepareConfiguration()
    {
        this.currentConfiguration = SingletonMonoBehaviour<UserService>.Instance.Player.Configuration;
        this.bgmSlider.value = this.currentConfiguration.BgmVolume;
        this.soundSlider.value = this.currentConfiguration.SoundVolume;
        this.voiceSlider.value = this.currentConfiguration.VoiceVolume;
        // Uses systemVoiceList, so this needs FetchRequestAsync to have completed; both BGM
        // selectors share the same list of available items and differ only in the selected id and
        // the BgmType.
        this.voiceSelectButton.SetValues(this.systemVoiceList, this.currentConfiguration.SystemVoiceId);
        this.bgmSelectButton.SetValues(SingletonMonoBehaviour<UserService>.Instance.AvailableBgMusicItems, this.currentConfiguration.HomeBgmId, BgmSelectPopupButton.BgmType.Home);
        this.battleBgmSelectButton.SetValues(SingletonMonoBehaviour<UserService>.Instance.AvailableBgMusicItems, this.currentConfiguration.BattleBgmId, BgmSelectPopupButton.BgmType.Battle);
        this.autoBattleSwitchButton.SetValue(this.currentConfiguration.AutoBattle, true);
        this.battleTimeScaleSlider.value = this.currentConfiguration.BattleTimeScale;
        // The label shows the multiplier computed by Configuration.CurrentBattleTimeScale, while
        // the slider itself holds the raw stored BattleTimeScale value.
        this.battleTimeScaleLabel.text = GetCurrentBattleTimeScaleLabel(this.currentConfiguration.CurrentBattleTimeScale());
        this.autoSkillSwitchButton.SetValue(this.currentConfiguration.AutoSkill, true);
        this.autoSphereSwitchButton.SetValue(this.currentConfiguration.AutoSphere, true);

        this.reduceEffectSwitchButton.SetValue(this.currentConfiguration.ReduceEffect, true);
        this.autoSpeedUpSwitchButton.SetValue(this.currentConfiguration.AutoSpeedUp, true); 
        this.skillCutinSwitchButton.SetValue(this.currentConfiguration.SkillCutin, true);

        this.autoSellSwitchButton.SetValue(this.currentConfiguration.AutoSellZeruArt, true);
        // The push notification switches pass false as the second SetValue argument, while the
        // other switches pass true.
        this.staminaPushSwitchButton.SetValue(this.currentConfiguration.StaminaNotification, false);
        this.poolPushSwitchButton.SetValue(this.currentConfiguration.PoolNotification, false);

        this.battle1PushSwitchButton.SetValue(this.currentConfiguration.BattleNotification1, false);
        this.battle2PushSwitchButton.SetValue(this.currentConfiguration.BattleNotification2, false);
        this.battle3PushSwitchButton.SetValue(this.currentConfiguration.BattleNotification3, false);
        // Maps stored minutes onto the slider's 0–1 range, where each step is one minute. For
        // example, with 31 steps and 15 minutes the value is 15 / 30 = 0.5, and
        // BattleNotificationMinutesAgo later turns 0.5 back into round(0.5 × 30) = 15.
        float sliderValue = (float)this.currentConfiguration.BattleNotificationMinutesAgo / (this.battleNotificationMinutesAgoSlider.numberOfSteps - 1);
        this.battleNotificationMinutesAgoSlider.value = sliderValue;
        this.battleNotificationMinutesAgoLabel.text = GetCurrentBattleNotificationMinutesAgoLabel(sliderValue);

        this.energySavingSwitchButton.SetValue(this.currentConfiguration.EnergySaving, true);

		// The volume handlers apply the level to AudioService only when a drag ends, not during
		// it; the values are saved to the server only later, in Teardown.
		this.bgmSlider.onDragFinished = () =>
		{
			var value = bgmSlider.value;
			AudioService.Instance.ChangeBGMVolume(value);
		};

		// After the new SE level is applied, a short sound effect plays at that level.
		this.soundSlider.onDragFinished = () =>
		{
			var value = this.soundSlider.value;
			AudioService.Instance.ChangeSEVolume(value);
			SoundEffect.PlaySE(AudioService.Instance, SoundEffect.Key.EnterSmall);
		};

		this.voiceSlider.onDragFinished = () =>
		{
			var value = this.voiceSlider.value;
			AudioService.Instance.ChangeVoiceVolume(value);
			SoundEffect.PlaySE(AudioService.Instance, SoundEffect.Key.EnterSmall);
		};

		// Only the label updates here; the slider value itself is read into the request in
		// CreateUpdateConfigurationRequest.
		this.battleTimeScaleSlider.onDragFinished = () =>
		{
            this.battleTimeScaleLabel.text = GetCurrentBattleTimeScaleLabel(this.currentConfiguration.CurrentBattleTimeScale(battleTimeScaleSlider.value));
		};

        this.battleNotificationMinutesAgoSlider.onDragFinished = () =>
        {
            var value = this.battleNotificationMinutesAgoSlider.value;
            // The slider value is a float, so this calls the float overload, which first converts
            // the value to whole minutes.
            this.battleNotificationMinutesAgoLabel.text = GetCurrentBattleNotificationMinutesAgoLabel(value);
        };

        //省エネ
        this.energySavingSwitchButton.OnChanged = new EventDelegate(() => {
            SingletonMonoBehaviour<PerformanceService>.Instance.SetEnergyMode(this.energySavingSwitchButton.Value);
        });
    }

    private IObservable<UniRx.Unit> FetchRequestAsync()
    {
        // A page opened again on the same component reuses the cached list and finishes at once
        // without a network call.
        if (systemVoiceList != null)
        {
            return Observable.Return(UniRx.Unit.Default);
        }

        return Observable.Create<UniRx.Unit>(observer =>
        {
            var requester = new Requester();
            var disposable = new CompositeDisposable();

            var systemVoiceListRequest = new SystemVoiceListRequest();
            // The response handler is subscribed before StartAsObservable, so the list is stored
            // by the same requester run that notifies the observer.
            requester.AddRequest<SystemVoiceListResponse>(systemVoiceListRequest)
                .Subscribe(response => 
                           {
                               this.systemVoiceList = response.Voices;
                           })
                .AddTo(disposable);
            
            // Disposing the returned handle disposes both the response subscription and the start
            // subscription together.
            return StableCompositeDisposable.Create(disposable, requester.StartAsObservable().Subscribe(observer));
        });
    }

    private void UpdateConfiguration()
    {
        var requester = new Requester();
        var request = new UpdateConfigurationRequest();
        CreateUpdateConfigurationRequest(request);

        // The request is only queued here; nothing is sent until requester.Start() runs below.
        requester.Add(request) 
               .Done(res => 
               {
                    var response = (UpdateConfigurationResponse)res;
                    // The new Configuration is built from the server response rather than from the
                    // request, so the stored values are whatever the server returned.
                    var newConfiguration = new Configuration(response);
                    SingletonMonoBehaviour<UserService>.Instance.ReplaceConfiguration(newConfiguration);
                   
                    // These calls run after ReplaceConfiguration, so they see the configuration
                    // that was just stored.
                    AudioService.Instance.SetBGMVolume();
                    AudioService.Instance.SetSEVolume();
                    AudioService.Instance.SetVoiceVolume();

               })
               .Fail(res => 
               {
                    // A failure is only logged; the stored configuration and the volumes changed
                    // during drags stay as they are.
                    Debug.Log(((ErrorResponse)res).Message);
               });

		requester.Start();
    }

    private void CreateUpdateConfigurationRequest(UpdateConfigurationRequest request)
    {
        request.BgmVolume = bgmSlider.value;
        request.SoundVolume = soundSlider.value;
        request.VoiceVolume = voiceSlider.value;
        // The request field names differ from the ones read in PrepareConfiguration: the voice id
        // read from SystemVoiceId goes out as QuestVoiceId, and HomeBgmId goes out as MypageBgmId.
        request.QuestVoiceId = voiceSelectButton.Value.Id;
        request.MypageBgmId = bgmSelectButton.Value.Id;
        request.BattleBgmId = battleBgmSelectButton.Value.Id;

        request.AutoBattle = autoBattleSwitchButton.Value;
        request.BattleTimeScale = battleTimeScaleSlider.value;

        request.AutoSkill = autoSkillSwitchButton.Value;
        request.AutoSphere = autoSphereSwitchButton.Value;

        request.StaminaNotification = staminaPushSwitchButton.Value;
        request.PoolNotification = poolPushSwitchButton.Value;

        request.EnergySaving = energySavingSwitchButton.Value;

        request.ReduceEffect = reduceEffectSwitchButton.Value;
        request.AutoSpeedUp = autoSpeedUpSwitchButton.Value;
        request.SkillCutin = skillCutinSwitchButton.Value;

        request.AutoSellZeruArt = autoSellSwitchButton.Value;

        request.BattleNotification1 = battle1PushSwitchButton.Value;
        request.BattleNotification2 = battle2PushSwitchButton.Value;
        request.BattleNotification3 = battle3PushSwitchButton.Value;
        // Converts the 0–1 slider fraction back to whole minutes, so the server receives an
        // integer.
        request.BattleNotificationMinutesAgo = BattleNotificationMinutesAgo(battleNotificationMinutesAgoSlider.value);
    }

    private string GetCurrentBattleTimeScaleLabel(float timeScale)
    {
        // The "N1" format gives one decimal place using the current culture, so a scale of 1.5
        // becomes "1.5倍".
        return string.Format("{0}倍", timeScale.ToString("N1"));
    }

    private int BattleNotificationMinutesAgo(float value)
    {
        // Multiplies by the step count minus one and rounds, which recovers the step index. For
        // example, 0.3333 × 30 = 9.999 rounds to 10.
        return Mathf.RoundToInt(value * (this.battleNotificationMinutesAgoSlider.numberOfSteps - 1));
    }

    private string GetCurrentBattleNotificationMinutesAgoLabel(int value)
    {
        // Zero minutes is shown as "--" instead of a minutes-before label.
        return value != 0 ? string.Format("{0}分前",value) : "--";
    }

    private string GetCurrentBattleNotificationMinutesAgoLabel(float value)
    {
        return GetCurrentBattleNotificationMinutesAgoLabel(this.BattleNotificationMinutesAgo(value));
    }

    /// <summary>
    /// Unity calls Reset in the editor when the component is added or reset, so the serialized
    /// references are re-filled from the hierarchy paths.
    /// </summary>
    private void Reset()
    {
        PrepareCache();
    }
}
