/*
 * Holds one damage-time effect from a unit ability. Initialization copies the skill charge and
 * all-attack values. It builds each optional rate object only when its key is present and leaves
 * the others null, and DamagingStatusEffect.Aggregate skips the nulls.
 */
using UnityEngine;

public sealed class DamagingStatusEffectContent : StatusEffectContent
{
  public float              skillChargeRate;
  public int                skillChargeValue;
  public DelayWaitTimeRate  delayWaitTimeRate;
  public HealPerDamageRate  healPerDamageRate;
  public AilmentHitRate     ailmentHitRate;
  public AilmentTypeRate    ailmentTypeDamageBoostRate;
  public float              allAttackRate;

  public DamagingStatusEffectContent()
  {
  }

  /// <summary>
  /// コンストラクタ.
  /// </summary>
  /// <param name="unit">使用ユニット.</param>
  /// <param name="ability">ユニットスキル効果.</param>
  public DamagingStatusEffectContent(BattleUnit unit, IUnitAbilityEffect ability)
  {
    this.Unit     = unit;
    this.Name     = ability.StatusEffectName;
    this.IconPath = ability.StatusEffectIconPath;
    this.ParamMap = ability.ParamMap;

    this.Initialize(this.ParamMap);
  }

  /// <summary>
  /// 初期化処理.
  /// </summary>
  /// <param name="param">パラメータ.</param>
  protected override void OnInitialize(BattleParamKeyMap param)
  {
    // Only the buff keys are read; no debuff is subtracted here.
    this.skillChargeRate    = param.BuffSkillChargeRate;
    this.skillChargeValue   = param.BuffSkillChargeValue;
    // The delay and heal-per-damage objects both read the map's Rate key, so within one map they
    // share the same chance.
    if(param.ContainsKey(BattleParamKey.DelayWtValue))
    {
      this.delayWaitTimeRate  = new DelayWaitTimeRate(param);
    }
    if(param.ContainsKey(BattleParamKey.HealPerDmg))
    {
      this.healPerDamageRate  = new HealPerDamageRate(param);
    }
    if(param.ContainsKey(BattleParamKey.AilmentId))
    {
      this.ailmentHitRate     = new AilmentHitRate(param);
    }
    // Built without a key check, unlike the three objects above.
    this.ailmentTypeDamageBoostRate   = AilmentTypeRate.AilmentTypeDamageBoostRate(param);
    this.allAttackRate      = param.AllAttackRate;
  }
}
