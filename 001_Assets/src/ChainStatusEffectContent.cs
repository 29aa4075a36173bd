/*
 * Holds one chain effect taken from a unit ability. The constructor copies the unit, name, icon
 * and parameter map, then initializes from that map, which fills the optional per-type rate
 * objects. The scalar stats are not stored. Each call recomputes them from ParamMap as buff minus
 * debuff, and ChainStatusEffect.Aggregate sums them.
 */
using System;

public sealed class ChainStatusEffectContent : StatusEffectContent
{
  public AilmentTypeRate ailmentTypeHitRate;
  public AilmentTypeRate ailmentTypeResistIgnoreRate;
  public AttributeTypeRate attributeTypeAttackRate;

  public ChainStatusEffectContent()
  {
  }

  /// <summary>
  /// コンストラクタ.
  /// </summary>
  /// <param name="unit">ユニット.</param>
  /// <param name="ability">効果.</param>
  public ChainStatusEffectContent(BattleUnit unit, IUnitAbilityEffect ability)
  {
    this.Unit = unit;
    this.Name = ability.StatusEffectName;
    this.IconPath = ability.StatusEffectIconPath;
    this.ParamMap = ability.ParamMap;

    // Runs after ParamMap is assigned, so initialization reads the ability's own map.
    this.Initialize(this.ParamMap);
  }

  /// <summary>
  /// 初期化処理.
  /// </summary>
  /// <param name="param">パラメータ.</param>
  protected override void OnInitialize(BattleParamKeyMap param)
  {
    this.ailmentTypeHitRate = AilmentTypeRate.AilmentTypeHitRate(param);
    this.ailmentTypeResistIgnoreRate = AilmentTypeRate.AilmentTypeResistIgnoreRate(param);

    // The attribute comes from TargetAttributeId; without the AttributeAttackRate key,
    // attributeTypeAttackRate stays null.
    if (param.ContainsKey(BattleParamKey.AttributeAttackRate))
    {
      this.attributeTypeAttackRate = new AttributeTypeRate(
          (Unit.Attribute.TypeName)param.TargetAttributeId,
          param.AttributeAttackRate
      );
    }
  }

  /// <summary>
  /// 攻撃力上昇値取得.
  /// </summary>
  /// <returns>攻撃力上昇値.</returns>
  public float AttackRate()
  {
    float retVal = 0f;
    // Example: BuffAttackRate 0.3 and DebuffAttackRate 0.1 give 0.2; the result is negative when
    // the debuff is larger.
    retVal += this.ParamMap.BuffAttackRate;
    retVal -= this.ParamMap.DebuffAttackRate;
    return retVal;
  }
  public int AttackValue()
  {
    var retVal = 0;
    retVal += this.ParamMap.BuffAttackValue;
    retVal -= this.ParamMap.DebuffAttackValue;
    return retVal;
  }

  /// <summary>
  /// スキル発動率取得.
  /// </summary>
  /// <returns>確率.</returns>
  public float CriticalRate()
  {
    float retVal = 0f;
    retVal += this.ParamMap.BuffCriticalRate;
    retVal -= this.ParamMap.DebuffCriticalRate;
    return retVal;
  }

  /// <summary>
  /// クリダメ割合取得.
  /// </summary>
  /// <returns>割合.</returns>
  public float CriticalDmgRate()
  {
    float retVal = 0f;
    // There is no debuff term here; the map's CriticalDmgRate is returned as is.
    retVal += this.ParamMap.CriticalDmgRate;
    return retVal;
  }

  /// <summary>
  /// スキル溜め率取得.
  /// </summary>
  /// <returns>確率.</returns>
  public float SkillChargeRate()
  {
    float retVal = 0f;
    retVal += this.ParamMap.BuffSkillChargeRate;
    retVal -= this.ParamMap.DebuffSkillChargeRate;
    return retVal;
  }
  public int SkillChargeValue()
  {
    // Integer result: buff 3 and debuff 5 give -2.
    var retVal = 0;
    retVal += this.ParamMap.BuffSkillChargeValue;
    retVal -= this.ParamMap.DebuffSkillChargeValue;
    return retVal;
  }
}
