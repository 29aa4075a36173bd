/*
 * Totals stat modifiers from a list of CommonStatusEffectContent: HP, attack, defense, speed,
 * critical, skill charge, heal boost and hate. The constructor builds six maps before calling
 * Initialize, which zeroes the scalars and empties the maps. Aggregate adds each content's fields
 * into the running totals and merges its per-type rates into the matching ailment-type,
 * ailment-series and attribute maps. Unlike the chain summary, no count scaling is applied. The
 * scalar properties expose the raw totals, and the map getters return the stored total, or 0 for a
 * key that was never merged.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public sealed class CommonStatusEffect : StatusEffectSummary<CommonStatusEffectContent>
{
  public  CommonStatusEffect()
  {
    this.AilmentTypeHitRateMap          = new Dictionary<AilmentType, float>();
    this.AilmentTypeResistIgnoreRateMap = new Dictionary<AilmentType, float>();
    this.AilmentTypeResistRateMap       = new Dictionary<AilmentType, float>();
    this.AilmentSeriesResistRateMap     = new Dictionary<AilmentSeries, float>();
    this.AttributeTypeAttackRateMap     = new AttributeTypeRateMap();
    this.AttributeTypeDefenseRateMap    = new AttributeTypeRateMap();
    // Must come after the maps exist, because Initialize calls Clear on each of them.
    this.Initialize();
  }

  // HP上昇.
  public float HpRate          { get; private set; }
  // HP上昇.
  public float HpValue         { get; private set; }
  // 攻撃力上昇.
  public float AttackRate      { get; private set; }
  // 攻撃力上昇.
  public float AttackValue     { get; private set; }
  // 防御力上昇.
  public float DefenseRate     { get; private set; }
  // 速度上昇.
  public float SpeedRate       { get; private set; }
  // 速度上昇.
  public float SpeedValue      { get; private set; }
  // スキル発動率上昇.
  public float CriticalRate    { get; private set; }
  // クリダメ上昇.
  public float CriticalDmgRate { get; private set; }
  // スキル溜め率上昇.
  public float SkillChargeRate { get; private set; }
  // スキル溜め率上昇.
  public int SkillChargeValue { get; private set; }
  // 回復効果量上昇.
  public float HealBoostRate   { get; private set; }
  // 憎しみ増減値.
  public int   HateValue   { get; private set; }

  // 状態異常別発動率上昇マップ.
  public Dictionary<AilmentType,float> AilmentTypeHitRateMap          { get; private set; }
  // 状態異常別耐性貫通率上昇マップ.
  public Dictionary<AilmentType,float> AilmentTypeResistIgnoreRateMap { get; private set; }
  // 状態異常別耐性上昇マップ.
  public Dictionary<AilmentType,float> AilmentTypeResistRateMap       { get; private set; }
  // 状態異常別耐性上昇マップ.
  public Dictionary<AilmentSeries,float> AilmentSeriesResistRateMap     { get; private set; }
  // 属性別攻撃力上昇マップ.
  public AttributeTypeRateMap AttributeTypeAttackRateMap  { get; private set; }
  // 属性別防御力上昇マップ.
  public AttributeTypeRateMap AttributeTypeDefenseRateMap { get; private set; }

  /// <summary>
  /// 初期化.
  /// </summary>
  public override void Initialize()
  {
    // Resets the totals so a later Aggregate starts from zero; the maps are emptied, not replaced.
    this.HpRate          = 0f;
    this.HpValue         = 0f;
    this.AttackRate      = 0f;
    this.AttackValue     = 0f;
    this.DefenseRate     = 0f;
    this.SpeedRate       = 0f;
    this.SpeedValue       = 0f;
    this.CriticalRate    = 0f;
    this.CriticalDmgRate = 0f;
    this.SkillChargeRate = 0f;
    this.SkillChargeValue= 0;
    this.HateValue       = 0;
    this.HealBoostRate   = 0f;
    this.AilmentTypeHitRateMap.Clear();
    this.AilmentTypeResistIgnoreRateMap.Clear();
    this.AilmentTypeResistRateMap.Clear();
    this.AilmentSeriesResistRateMap.Clear();
    this.AttributeTypeAttackRateMap.Clear();
    this.AttributeTypeDefenseRateMap.Clear();
  }

  /// <summary>
  /// 集計処理.
  /// </summary>
  /// <param name="statusEffects">スキル効果リスト.</param>
  public override void Aggregate(List<CommonStatusEffectContent> statusEffects)
  {
    // Adds onto the current totals, so running it twice on the same list without Initialize
    // doubles every value. HpValue, AttackValue and SpeedValue are int on the content and widen to
    // float here.
    for(int i = 0; i < statusEffects.Count; i++)
    {
      var statusEffect = statusEffects[i];
      this.HpRate              += statusEffect.HpRate;
      this.HpValue             += statusEffect.HpValue;
      this.AttackRate          += statusEffect.AttackRate;
      this.AttackValue         += statusEffect.AttackValue;
      this.DefenseRate         += statusEffect.DefenseRate;
      this.SpeedRate           += statusEffect.SpeedRate;
      this.SpeedValue           += statusEffect.SpeedValue;
      this.CriticalRate        += statusEffect.CriticalRate;
      this.CriticalDmgRate     += statusEffect.CriticalDmgRate;
      this.SkillChargeRate     += statusEffect.SkillChargeRate;
      this.SkillChargeValue    += statusEffect.SkillChargeValue;
      // HateValue is summed like the rest: contents of +10 and -4 yield 6.
      this.HateValue           += statusEffect.HateValue;
      this.HealBoostRate       += statusEffect.HealBoostRate;

      // Three maps keyed by ailment type, one by ailment series and two by attribute type are
      // merged through the base-class helper.
      this.MergeTypeRateMap<AilmentType>(this.AilmentTypeHitRateMap,          statusEffect.ailmentTypeHitRate);
      this.MergeTypeRateMap<AilmentType>(this.AilmentTypeResistIgnoreRateMap, statusEffect.ailmentTypeResistIgnoreRate);
      this.MergeTypeRateMap<AilmentType>(this.AilmentTypeResistRateMap,       statusEffect.ailmentTypeResistRate);
      this.MergeTypeRateMap<AilmentSeries>(this.AilmentSeriesResistRateMap,   statusEffect.ailmentSeriesResistRate);
      this.MergeTypeRateMap<Unit.Attribute.TypeName>(this.AttributeTypeAttackRateMap,  statusEffect.attributeTypeAttackRate);
      this.MergeTypeRateMap<Unit.Attribute.TypeName>(this.AttributeTypeDefenseRateMap, statusEffect.attributeTypeDefenseRate);
    }
  }

  /// <summary>
  /// 指定された状態異常の発動率上昇値を取得.
  /// </summary>
  /// <param name="type"></param>
  /// <returns></returns>
  public float GetAilmentTypeHitRate(AilmentType type)
  {
    // Returns 0 for an ailment type that no content contributed, so callers can add the result
    // without a lookup of their own.
    if(this.AilmentTypeHitRateMap.ContainsKey(type))
    {
      // The indexer is reached only after ContainsKey, which avoids a KeyNotFoundException.
      return this.AilmentTypeHitRateMap[type];
    }
    return 0f;
  }

  /// <summary>
  /// 指定された状態異常の耐性貫通率上昇値を取得.
  /// </summary>
  /// <param name="type"></param>
  /// <returns></returns>
  public float GetAilmentTypeResistIgnoreRate(AilmentType type)
  {
    // Same pattern: the stored total, or 0 when the type is absent.
    if(this.AilmentTypeResistIgnoreRateMap.ContainsKey(type))
    {
      return this.AilmentTypeResistIgnoreRateMap[type];
    }
    return 0f;
  }

  /// <summary>
  /// 指定された状態異常の耐性上昇値を取得.
  /// </summary>
  /// <param name="type"></param>
  /// <returns></returns>
  public float GetAilmentTypeResistRate(AilmentType type)
  {
    // Per-type resistance; resistance per series is a separate total read through
    // GetAilmentSeriesResistRate.
    if(this.AilmentTypeResistRateMap.ContainsKey(type))
    {
      return this.AilmentTypeResistRateMap[type];
    }
    return 0f;
  }

  /// <summary>
  /// 指定された状態異常の耐性上昇値を取得.
  /// </summary>
  /// <param name="series"></param>
  /// <returns></returns>
  public float GetAilmentSeriesResistRate(AilmentSeries series)
  {
    // Keyed by AilmentSeries rather than AilmentType; a missing series gives 0.
    if(this.AilmentSeriesResistRateMap.ContainsKey(series))
    {
      return this.AilmentSeriesResistRateMap[series];
    }
    return 0f;
  }


  /// <summary>
  /// 指定された属性の攻撃力上昇値を取得.
  /// </summary>
  /// <param name="key">属性.</param>
  /// <returns>攻撃力上昇値.</returns>
  public float GetAttributeTypeAttackRate(Unit.Attribute.TypeName key)
  {
    // A missing attribute gives 0 rather than the exception a bare indexer would throw.
    if( this.AttributeTypeAttackRateMap.ContainsKey(key) )
    {
      return this.AttributeTypeAttackRateMap[key];
    }
    return 0f;
  }

  /// <summary>
  /// 指定された属性の防御力上昇値を取得.
  /// </summary>
  /// <param name="key">属性.</param>
  /// <returns>防御力上昇値.</returns>
  public float GetAttributeTypeDefenseRate(Unit.Attribute.TypeName key)
  {
    // Defense counterpart of the attack lookup, read from its own map.
    if( this.AttributeTypeDefenseRateMap.ContainsKey(key) )
    {
      return this.AttributeTypeDefenseRateMap[key];
    }
    return 0f;
  }

}
