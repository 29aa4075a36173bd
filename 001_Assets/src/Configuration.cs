/*
 * Holds the player's settings: volumes, voice and BGM choices, auto-battle and skill toggles,
 * notification switches and a battle speed offset. Each value sits in a private field behind a
 * plain get/set property with no validation. Instances come from a server ConfigurationResponse or
 * UpdateConfigurationResponse, or as a copy made by Clone. Clone goes through the copy
 * constructor, so the copy can be edited without changing the original. CurrentBattleTimeScale
 * turns the stored BattleTimeScale into an absolute speed by adding it to the normal battle timer
 * scale.
 */
using System;
using UnityEngine;

/// <summary>
/// Every field below is private, so Unity's serializer writes only those marked [SerializeField].
/// </summary>
[Serializable]
public class Configuration
{
    #region Field Vars
    // 音量
    [SerializeField]
    float bgmVolume;
    [SerializeField]
    float soundVolume;
    [SerializeField]
    float voiceVolume;
    // ボイス
    int systemVoiceId;
    // 背景音楽
    int homeBgmId;
    /// <summary>
    /// homeBgmAssetName, battleBgmId and the two ids above have no [SerializeField], so Unity
    /// serialization does not store them. They are set only through the constructors and setters.
    /// </summary>
    string homeBgmAssetName;
    int battleBgmId;
    // 自動再生
    [SerializeField]
    bool autoBattle;
    // スキル
    [SerializeField]
    bool autoSkill;
    [SerializeField]
    bool autoSphere;
    [SerializeField]
    bool reduceEffect;
    [SerializeField]
    bool autoSpeedUp;
    [SerializeField]
    bool skillCutin;
    // その他
    [SerializeField]
    bool staminaNotification;
    [SerializeField]
    bool poolNotification;
    [SerializeField]
    bool battleNotification1;
    [SerializeField]
    bool battleNotification2;
    [SerializeField]
    bool battleNotification3;
    [SerializeField]
    int battleNotificationMinutesAgo;
    [SerializeField]
    bool energySaving;
    [SerializeField] bool autoSellZeruArt;
    /// <summary>
    /// This is stored as an offset, not an absolute speed: CurrentBattleTimeScale adds it to the
    /// normal battle timer scale, so 0 means normal speed.
    /// </summary>
    [SerializeField]
    float battleTimeScale;
    #endregion

    #region Properties
    // 音量
    public float BgmVolume
    {
        get { return bgmVolume; }
        set { bgmVolume = value; }
    }
    public float SoundVolume
    {
        get { return soundVolume; }
        set { soundVolume = value; }
    }
    public float VoiceVolume
    {
        get { return voiceVolume; }
        set { voiceVolume = value; }
    }
    // ボイス
    public int SystemVoiceId
    {
        get { return systemVoiceId; }
        set { systemVoiceId = value; }
    }
    // 背景音楽
    public int HomeBgmId
    {
        get { return homeBgmId; }
        set { homeBgmId = value; }
    }
    // AssetName
    public string HomeBgmAssetName
    {
        get { return homeBgmAssetName; }
        set { homeBgmAssetName = value; }
    }
    public int BattleBgmId
    {
        get { return battleBgmId; }
        set { battleBgmId = value; }
    }
    // 自動再生
    public bool AutoBattle
    {
        get { return autoBattle; }
        set { autoBattle = value; }
    }
    // スキル
    public bool AutoSkill
    {
        get { return autoSkill; }
        set { autoSkill = value; }
    }
    public bool AutoSphere
    {
        get { return autoSphere; }
        set { autoSphere = value; }
    }
    public bool ReduceEffect
    {
        get { return reduceEffect; }
        set { reduceEffect = value; }
    }
    public bool AutoSpeedUp
    {
        get { return autoSpeedUp; }
        set { autoSpeedUp = value; }
    }
    public bool SkillCutin
    {
        get { return skillCutin; }
        set { skillCutin = value; }
    }
    // その他
    public bool StaminaNotification
    {
        get { return staminaNotification; }
        set { staminaNotification = value; }
    }
    public bool PoolNotification
    {
        get { return poolNotification; }
        set { poolNotification = value; }
    }
    public bool BattleNotification1
    {
        get { return battleNotification1; }
        set { battleNotification1 = value; }
    }
    public bool BattleNotification2
    {
        get { return battleNotification2; }
        set { battleNotification2 = value; }
    }
    public bool BattleNotification3
    {
        get { return battleNotification3; }
        set { battleNotification3 = value; }
    }
    public int BattleNotificationMinutesAgo
    {
        get { return battleNotificationMinutesAgo; }
        set { battleNotificationMinutesAgo = value; }
    }
    public bool EnergySaving
    {
        get { return energySaving; }
        set { energySaving = value; }
    }
    public bool AutoSellZeruArt
    {
        get
        {
            return autoSellZeruArt;
        }

        set
        {
            autoSellZeruArt = value;
        }
    }
    /// <summary>
    /// The value is not clamped, so any float, including a negative one, flows straight into
    /// CurrentBattleTimeScale.
    /// </summary>
    public float BattleTimeScale
    {
        get { return battleTimeScale; }
        set { battleTimeScale = value; }
    }

    #endregion

    /// <summary>
    /// Field-by-field copy used by Clone. Every field is a value type or a string, so the copy
    /// shares no mutable state with its source. A field added to the class must also be added here,
    /// or clones will drop it. configuration must be non-null.
    /// </summary>
    public Configuration(Configuration configuration)
    {
        // 音量
        BgmVolume = configuration.BgmVolume;
        SoundVolume = configuration.SoundVolume;
        VoiceVolume = configuration.VoiceVolume;
        // ボイス
        SystemVoiceId = configuration.SystemVoiceId;
        // 背景音楽
        HomeBgmId = configuration.HomeBgmId;
        HomeBgmAssetName = configuration.HomeBgmAssetName;
        BattleBgmId = configuration.BattleBgmId;
        // 自動再生
        AutoBattle = configuration.AutoBattle;
        // スキル
        AutoSkill = configuration.AutoSkill;
        AutoSphere = configuration.AutoSphere;
        ReduceEffect = configuration.ReduceEffect;
        StaminaNotification = configuration.StaminaNotification;
        // その他
        PoolNotification = configuration.PoolNotification;
        EnergySaving = configuration.EnergySaving;
        AutoSpeedUp = configuration.AutoSpeedUp;
        SkillCutin = configuration.SkillCutin;
        BattleNotification1 = configuration.BattleNotification1;
        BattleNotification2 = configuration.BattleNotification2;
        BattleNotification3 = configuration.BattleNotification3;
        AutoSellZeruArt = configuration.AutoSellZeruArt;
        BattleTimeScale = configuration.BattleTimeScale;
        BattleNotificationMinutesAgo = configuration.BattleNotificationMinutesAgo;
    }

    /// <summary>
    /// Maps the server's names onto local ones: QuestVoiceId becomes SystemVoiceId, and the Mypage
    /// BGM fields become the Home BGM properties.
    /// </summary>
    public Configuration(API.ConfigurationResponse response)
    {
        // 音量
        BgmVolume = response.BgmVolume;
        SoundVolume = response.SoundVolume;
        VoiceVolume = response.VoiceVolume;
        // ボイス
        SystemVoiceId = response.QuestVoiceId;
        // 背景音楽
        HomeBgmId = response.MypageBgmId;
        BattleBgmId = response.BattleBgmId;
        HomeBgmAssetName = response.MypageBgmAssetName;
        // 自動再生
        AutoBattle = response.AutoBattle;
        // スキル
        AutoSkill = response.AutoSkill;
        AutoSphere = response.AutoSphere;
        ReduceEffect = response.ReduceEffect;
        StaminaNotification = response.StaminaNotification;
        // その他
        PoolNotification = response.PoolNotification;
        EnergySaving = response.EnergySaving;
        AutoSpeedUp = response.AutoSpeedUp;
        SkillCutin = response.SkillCutin;
        BattleNotification1 = response.BattleNotification1;
        BattleNotification2 = response.BattleNotification2;
        BattleNotification3 = response.BattleNotification3;
        AutoSellZeruArt = response.AutoSellZeruArt;
        BattleTimeScale = response.BattleTimeScale;
        BattleNotificationMinutesAgo = response.BattleNotificationMinutesAgo;
    }

    /// <summary>
    /// Uses the same mapping as the ConfigurationResponse constructor, except that HomeBgmAssetName
    /// is not read, so it stays null on objects built from an update response.
    /// </summary>
    public Configuration(API.UpdateConfigurationResponse response)
    {
        // 音量
        BgmVolume = response.BgmVolume;
        SoundVolume = response.SoundVolume;
        VoiceVolume = response.VoiceVolume;
        // ボイス
        SystemVoiceId = response.QuestVoiceId;
        // 背景音楽
        HomeBgmId = response.MypageBgmId;
        BattleBgmId = response.BattleBgmId;
        // 自動再生
        AutoBattle = response.AutoBattle;
        // スキル
        AutoSkill = response.AutoSkill;
        AutoSphere = response.AutoSphere;
        ReduceEffect = response.ReduceEffect;
        StaminaNotification = response.StaminaNotification;
        // その他
        PoolNotification = response.PoolNotification;
        EnergySaving = response.EnergySaving;
        AutoSpeedUp = response.AutoSpeedUp;
        SkillCutin = response.SkillCutin;
        BattleNotification1 = response.BattleNotification1;
        BattleNotification2 = response.BattleNotification2;
        BattleNotification3 = response.BattleNotification3;
        AutoSellZeruArt = response.AutoSellZeruArt;
        BattleTimeScale = response.BattleTimeScale;
        BattleNotificationMinutesAgo = response.BattleNotificationMinutesAgo;
    }

    /// <summary>
    /// Returns an independent copy, so settings can be edited and then discarded without touching
    /// this instance.
    /// </summary>
    public Configuration Clone()
    {
        return new Configuration(this);
    }

    public float CurrentBattleTimeScale()
    {
        return CurrentBattleTimeScale(this.BattleTimeScale);
    }

    /// <summary>
    /// Lets a caller preview a candidate offset without storing it. For example, if the normal
    /// timeScale were 1 and timeScale 0.5, the result is 1.5.
    /// </summary>
    public float CurrentBattleTimeScale(float timeScale)
    {
        return BattleTimer.Setting.Normal.timeScale + timeScale;
    }
}
