/*
 * Fills in one cut-in's visuals. It loads the unit's cut-in sprite and, when the unit has local
 * data, applies that data's cut-in offset and scale. It also writes the ability name with its
 * level into both the main label and the shadow label.
 */
using UnityEngine;

// ギルドバトルのアビリティエフェクトの見た目制御クラス
public class GuildBattleAbilityEffectItem : MonoBehaviour
{
    [SerializeField]
    private UI2DSprite unitSprite;
    [SerializeField]
    private UILabel abilityNameLabel;
    [SerializeField]
    private UILabel abilityNameShadowLabel;

    // ユニット画像をセットする
    public void SetUnitSprite(Unit unit)
    {
        Sprite ussprite = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite(unit.CutinPath);
        unitSprite.sprite2D = ussprite;

        // ユニットのオフセット取得
        var unitData = SingletonMonoBehaviour<ResourceService>.Instance.LoadScriptableObject<UnitLocalData>(unit.LocalDataPath);
        // When no local data loads, the sprite keeps the position and scale set on the prefab.
        if (unitData != null)
        {
            unitSprite.transform.localPosition = unitData.guildBattleCutin.textureOffset;
            unitSprite.transform.localScale = unitData.guildBattleCutin.textureScale;
        }
    }

    // カットインのアビリティ名のラベルをセット
    public void SetAbilityNameLabel(string text, int level)
    {
        // For example, "Name" at level 3 becomes "Name(Lv3)". Both labels get the same text so the
        // shadow matches.
        string abilityName = string.Format("{0}(Lv{1})", text, level);
        abilityNameLabel.text = abilityName;
        abilityNameShadowLabel.text = abilityName;
    }
}
