using UnityEngine;

/// <summary>
/// One row of the area detail panel. `Prepare` stores the area's detail data. `UpdateViewOnce`
/// writes the unit icon, name, colored level and awakening, then the area name, GP, defense level,
/// next-level number and slider, and finally the effect slots. `Prepare` must come first, because
/// `UpdateViewOnce` reads `ArtData` and its `Unit` without null checks.
/// </summary>
public class GuildBattleAreaInfoItem : MonoBehaviour
{
    # region Field

    [SerializeField]
    private UI2DSprite iconSprite; // 左側のユニットの画像
    public UI2DSprite IconSprite
    {
        get { return iconSprite; }
    }

    [SerializeField]
    private UILabel unitNameLabel; // ユニットの名前
    public UILabel UnitNameLabel
    {
        get { return unitNameLabel; }
    }

    [SerializeField]
    private UILabel levelLabel; //　ユニットのレベル
    public UILabel LevelLabel
    {
        get { return levelLabel; }
    }

    [SerializeField]
    private UILabel awakeLabel; // ユニットの覚醒数
    public UILabel AwakeLabel
    {
        get { return awakeLabel; }
    }

    [SerializeField]
    private UILabel areaNameLabel; // ユニットがいる場所の名前
    public UILabel AreaNameLabel
    {
        get { return areaNameLabel; }
    }

    [SerializeField]
    private UILabel gpLabel; // ユニットのGp
    public UILabel GpLabel
    {
        get { return gpLabel; }
    }

    [SerializeField]
    private UILabel defenseLevelLabel; // ベースのレベル
    public UILabel DefenseLevelLabel
    {
        get { return defenseLevelLabel; }
    }

    [SerializeField]
    private UILabel nextLevelLabel; // 次のLvまでに必要な割合(基本数/100)
    public UILabel NextLevelLabel
    {
        get { return nextLevelLabel; }
    }

    [SerializeField]
    private UISlider nextLevelSlider; // 次のLvまでに必要な割合(0.00f~1.00f)
    public UISlider NextLevelSlider
    {
        get { return nextLevelSlider; }
    }

    [SerializeField]
    private UILabel effectDescriptionLabel; // 効果説明
    public UILabel EffectDescriptionLabel
    {
        get { return effectDescriptionLabel; }
    }

    // ギルドバトルマスターの拠点詳細入手要素
    public GuildBattleDetailArtData ArtData { get; private set; }

    #endregion

    # region public method

    public void Prepare(GuildBattleDetailArtData artData)
    {
        // The data is only stored here. Nothing is drawn until `UpdateViewOnce`.
        ArtData = artData;
    }
    /// <summary>
    /// Every value is read from `ArtData` again on each call. The effect step runs last, and its
    /// text replaces anything already in the effect description label.
    /// </summary>
    public void UpdateViewOnce()
    {
        // アイコンの更新
        SetIconSprite(ArtData.Unit.IconPath);
        // ユニット名の更新
        SetUnitNameLabel(ArtData.UnitName);
        // ユニットレベルの更新
        SetLevelLabel(ArtData.Unit.Level, ArtData.Unit.LevelLabelColor);
        // 覚醒の更新
        SetAwakeLabel(ArtData.Unit);
        // エリアの更新
        SetAreaNameLabel(ArtData.GetAreaType());
        // ユニットGpの更新
        SetGPLabel(ArtData.Gp);
        // エリア防衛ユニットレベルの更新
        SetDefenseLevelLabel(ArtData.BaseLevel);
        // エリア防衛ユニットレベル進捗数の更新
        SetNextLevelLabel(ArtData.NextLevel);
        // エリア防衛ユニットレベル進捗のスライドバーを更新
        SetNextLevelSlider(ArtData.NextLevelPer);
        // スキル効果の更新
        SetEffectInformation(ArtData.Effect);
    }
    #endregion

    #region privateMethod
    private void SetIconSprite(string sprite)
    {
        IconSprite.sprite2D = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite(sprite);
    }

    /// <summary>
    /// ユニット名の設定
    /// </summary>
    /// <param name="name"></param>
    private void SetUnitNameLabel(string name)
    {
        UnitNameLabel.text = name;
    }

    /// <summary>
    /// ユニットレベルの設定
    /// </summary>
    /// <param name="level"></param>
    private void SetLevelLabel(int level, Color color)
    {
        LevelLabel.text = "Lv" + level;
        // The color comes from the unit's `LevelLabelColor`, so the level text and its tint always
        // change together.
        LevelLabel.color = color;
    }

    private void SetAwakeLabel(Unit unit)
    {
        // The work is done by the static `Unit.SetAwakeLabel`, which receives the unit and this
        // row's label.
        Unit.SetAwakeLabel(unit, AwakeLabel);
    }

    /// <summary>
    /// エリアの設定
    /// </summary>
    /// <param name="areaType"></param>
    private void SetAreaNameLabel(GuildBattle.AreaType areaType)
    {
        // The area name from `GuildBattle` is shown after a fixed prefix.
        AreaNameLabel.text = "拠点" + SingletonMonoBehaviour<GuildBattle>.Instance.GetAreaName(areaType);
    }

    /// <summary>
    /// Gpのラベルの設定
    /// </summary>
    /// <param name="gp"></param>
    private void SetGPLabel(int gp)
    {
        // For example, 1200 is shown as "GP 1200".
        GpLabel.text = "GP " + gp;
    }

    private void SetDefenseLevelLabel(int level)
    {
        // For example, 3 is shown as "防衛Lv3".
        DefenseLevelLabel.text = "防衛Lv" + level;
    }

    private void SetEffectDescriptionLabel(string text)
    {
        EffectDescriptionLabel.text = text;
    }

    public void SetNextLevelLabel(int val)
    {
        // The number is written as is, with no percent sign or formatting.
        NextLevelLabel.text = val.ToString();
    }

    public void SetNextLevelSlider(float percent)
    {
        // The value goes straight to the slider, which uses the 0 to 1 range noted on the field.
        NextLevelSlider.value = percent;
    }

    /// <summary>
    /// 効果ラベルオブジェクトの設定
    /// </summary>
    /// <param name="effectData"></param>
    private void SetEffectInformation(GuildBattleArtEffectData effectData)
    {
        // There is one slot per index up to `MAX_BASE_EFFECT`. Slots without an effect are hidden.
        // An effect with `TypeId` 0 puts its name in the description label and hides its slot. Any
        // other type shows its icon and level and clears the label. The last effect therefore
        // decides the label: for effects [type 0, type 4], slot 1 is hidden, slot 2 is shown, and
        // the label ends empty.
        for (int i = 0; i < Unit.MAX_BASE_EFFECT; i++)
        {
            // Index 0 looks up the child "AreaEffect/1", so child numbering starts at 1.
            var path = string.Format("AreaEffect/{0}", i + 1);
            // `obj` is used without a null check below, so every numbered child up to
            // `MAX_BASE_EFFECT` must exist under this object.
            var obj = transform.Find(path);

            if (i < effectData.Effects.Count)
            {
                var effect = effectData.Effects[i];
                if (effect.TypeId == 0)
                {
                    EffectDescriptionLabel.text = effect.Name;
                    obj.gameObject.SetActive(false);
                }
                else
                {
                    obj.FindComponent<UI2DSprite>("Icon").sprite2D = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite(AssetPath.GetBaseEffectIconPath(effect.TypeId));
                    // For example, level 2 is shown as "Lv2".
                    obj.FindComponent<UILabel>("Lv").text = string.Format("Lv{0}", effect.Level);
                    EffectDescriptionLabel.text = string.Empty;
                    obj.gameObject.SetActive(true);
                }
            }
            else
            {
                obj.gameObject.SetActive(false);
            }
        }
    }
    # endregion
}
