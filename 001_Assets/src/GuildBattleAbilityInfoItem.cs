using UnityEngine;

/// <summary>
/// One row of the ability detail panel. `Prepare` stores the ability data and its master data.
/// `UpdateViewOnce` writes the name, icon, level, time, description, user name and user unit icon
/// from them. `UpdateTime` later rewrites only the time text. `SetActive` switches between the
/// active and inactive root objects. `Prepare` must come before `UpdateViewOnce`, because
/// `UpdateViewOnce` returns without drawing anything while either stored value is null.
/// </summary>
public class GuildBattleAbilityInfoItem : MonoBehaviour
{
    # region Field

    [SerializeField]
    private GameObject activeRootObject; // 常時アクティブ状態
    public GameObject ActiveRootObject
    {
        get { return activeRootObject; }
    }

    [SerializeField]
    private GameObject inactiveRootObject; // 常時非アクティブ状態
    public GameObject InactiveRootObject
    {
        get { return inactiveRootObject; }
    }

    [SerializeField]
    private UILabel abilityNameLabel; // アビリティ名ラベル
    public UILabel AbilityNameLabel
    {
        get { return abilityNameLabel; }
    }

    [SerializeField]
    private UI2DSprite abilitySprite; // アビリティアイコン
    public UI2DSprite AbilitySprite
    {
        get { return abilitySprite; }
    }

    [SerializeField]
    private UILabel abilityLevelLabel; // アビリティLv
    public UILabel AbilityLevelLabel
    {
        get { return abilityLevelLabel; }
    }

    [SerializeField]
    private UILabel abilityTimeLabel; // アビリティ時間
    public UILabel AbilityTimeLabel
    {
        get { return abilityTimeLabel; }
    }

    [SerializeField]
    private UILabel abilityDescriptionLabel; // アビリティ説明
    public UILabel AbilityDescriptionLabel
    {
        get { return abilityDescriptionLabel; }
    }

    [SerializeField]
    private UILabel userNameLabel; // 発動者の名前
    public UILabel UserNameLabel
    {
        get { return userNameLabel; }
    }

    [SerializeField]
    private UI2DSprite userUnitSprite; // 発動者のユニット
    public UI2DSprite UserUnitSprite
    {
        get { return userUnitSprite; }
    }

    /// <summary>
    /// These are set only by `Prepare`. `AbilityData` is kept so `UpdateTime` can read the
    /// remaining time again on each call.
    /// </summary>
    public GuildBattleGuildAbilityData AbilityData { get; private set; }
    public GuildBattleAbilityMasterData AbilityMaster { get; private set; }

    // 有効かどうか
    public bool IsActive { get; private set; }

    #endregion

    # region public method

    // 初期化をする
    public void Prepare(GuildBattleGuildAbilityData abilityData, GuildBattleAbilityMasterData abilityMaster)
    {
        AbilityData = abilityData;
        AbilityMaster = abilityMaster;
    }

    // 表示の更新をする
    public void UpdateViewOnce()
    {
        // When either value is missing, every label and sprite keeps whatever it showed before.
        if (AbilityMaster == null || AbilityData == null)
        {
            return;
        }

        SetAbilityNameLabel(AbilityMaster.Name);
        SetAbilitySprite(AbilityData.GetIcon());
        SetAbilityLevelLabel(AbilityData.Level);
        SetAbilityTimeLabel(AbilityData.GetTimeText());
        SetAbilityDescriptionLabel(AbilityMaster.Description);
        SetUserNameLabel(AbilityData.UserName);
        // `AbilityData.Unit` is read without a null check, so it must be set whenever
        // `AbilityData` is.
        SetUserUnitSprite(AbilityData.Unit.IconPath);
    }

    // 残り時間の更新をする
    public void UpdateTime()
    {
        // Rows hidden by `SetActive(false)` keep their old time text until they are shown again
        // and refreshed.
        if (!IsActive)
        {
            return;
        }

        if (AbilityData == null)
        {
            return;
        }

        SetAbilityTimeLabel(AbilityData.GetTimeText());
    }

    // 表示/非表示を設定
    public void SetActive(bool view)
    {
        // Exactly one of the two roots is active at a time, and `IsActive` mirrors which one.
        InactiveRootObject.SetActive(!view);
        ActiveRootObject.SetActive(view);
        IsActive = view;
    }

    #endregion

    #region private method
    /// <summary>
    /// アビリティ名のラベルを設定
    /// </summary>
    /// <param name="text"></param>
    private void SetAbilityNameLabel(string text)
    {
        AbilityNameLabel.text = text;
    }

    /// <summary>
    /// アビリティのアイコンを設定
    /// </summary>
    /// <param name="sprite"></param>
    private void SetAbilitySprite(string sprite)
    {
        // The sprite is loaded by path through `ResourceService` every time this is called.
        AbilitySprite.sprite2D = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite(sprite);
    }

    /// <summary>
    /// アビリティLvを設定
    /// </summary>
    /// <param name="level"></param>
    private void SetAbilityLevelLabel(int level)
    {
        // For example, level 5 is shown as "Lv5".
        AbilityLevelLabel.text = "Lv" + level;
    }

    /// <summary>
    /// アビリティの時間を設定
    /// </summary>
    /// <param name="time"></param>
    private void SetAbilityTimeLabel(string time)
    {
        // The text from `GetTimeText` is appended after a fixed prefix and a space.
        AbilityTimeLabel.text = "効果時間 " + time;
    }

    /// <summary>
    /// アビリティの説明を設定
    /// </summary>
    /// <param name="text"></param>
    private void SetAbilityDescriptionLabel(string text)
    {
        AbilityDescriptionLabel.text = text;
    }

    /// <summary>
    /// アビリティ使用者の名前を設定
    /// </summary>
    /// <param name="text"></param>
    private void SetUserNameLabel(string text)
    {
        UserNameLabel.text = text;
    }

    /// <summary>
    /// アビリティ使用者のユニットアイコン
    /// </summary>
    /// <param name="sprite"></param>
    private void SetUserUnitSprite(string sprite)
    {
        // Loaded the same way as the ability icon, from the unit's icon path.
        UserUnitSprite.sprite2D = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite(sprite);
    }
    #endregion
}
