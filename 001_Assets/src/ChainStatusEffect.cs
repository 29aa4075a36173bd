/*
 * Totals chain-triggered stat modifiers from a list of ChainStatusEffectContent and scales them by
 * the current chain count. The constructor creates the three maps and zeroes everything through
 * Initialize. Aggregate then adds each content's buff-minus-debuff values and merges its per-type
 * rates into the maps. Each getter multiplies the stored total by the chain count clamped to
 * 0..MAX_CHAIN_COUNT, so the stored numbers are per-chain amounts and scaling happens only at read
 * time; a map key that was never merged reads as 0.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public sealed class ChainStatusEffect : StatusEffectSummary<ChainStatusEffectContent>
{
  /// <summary>
  /// Chain counts above this add nothing further: with AttackRate 0.1, a count of 7 yields 0.1 * 5
  /// = 0.5.
  /// </summary>
  private const int MAX_CHAIN_COUNT = 5;

  public  ChainStatusEffect()
  {
    this.AilmentTypeHitRateMap          = new Dictionary<AilmentType, float>();
    this.AilmentTypeResistIgnoreRateMap = new Dictionary<AilmentType, float>();
    this.AttributeTypeAttackRateMap     = new AttributeTypeRateMap();
    // Must follow the map creation above, since Initialize calls Clear on each map.
    this.Initialize();
  }

  // 攻撃力上昇.
  public float AttackRate             { get; private set; }
  // 攻撃力上昇.
  public int   AttackValue            { get; private set; }
  // スキル発動率上昇.
  public float CriticalRate           { get; private set; }
  // クリダメ上昇.
  public float CriticalDmgRate        { get; private set; }
  // スキル溜め率上昇.
  public float SkillChargeRate        { get; private set; }
  // スキル溜め率上昇.
  public int   SkillChargeValue       { get; private set; }

  // 状態異常別発動率上昇マップ.
  public Dictionary<AilmentType, float> AilmentTypeHitRateMap { get; private set; }
  // 状態異常別耐性貫通率上昇マップ.
  public Dictionary<AilmentType, float> AilmentTypeResistIgnoreRateMap { get; private set; }
  // 属性別攻撃力上昇マップ.
  public AttributeTypeRateMap AttributeTypeAttackRateMap { get; private set; }

  /// <summary>
  /// 初期化.
  /// </summary>
  public override void Initialize()
  {
    // Resets only the totals; the map instances are kept and emptied, so references handed out
    // earlier stay the same objects.
    this.AttackRate = 0f;
    this.AttackValue = 0;
    this.CriticalRate = 0f;
    this.CriticalDmgRate = 0f;
    this.SkillChargeRate = 0f;
    this.SkillChargeValue = 0;
    this.AilmentTypeHitRateMap.Clear();
    this.AilmentTypeResistIgnoreRateMap.Clear();
    this.AttributeTypeAttackRateMap.Clear();
  }

  /// <summary>
  /// 集計処理.
  /// </summary>
  /// <param name="statusEffects">スキル効果リスト.</param>
  public override void Aggregate(List<ChainStatusEffectContent> statusEffects)
  {
    // Totals are added onto whatever is already stored, so Initialize has to run before a fresh
    // list is aggregated, or earlier contents are counted twice; an empty list leaves the totals
    // unchanged.
    for(int i = 0; i < statusEffects.Count; i++)
    {
      var statusEffect = statusEffects[i];
      this.AttackRate            += statusEffect.AttackRate();
      this.AttackValue           += statusEffect.AttackValue();
      this.CriticalRate          += statusEffect.CriticalRate();
      this.CriticalDmgRate       += statusEffect.CriticalDmgRate();
      this.SkillChargeRate       += statusEffect.SkillChargeRate();
      this.SkillChargeValue      += statusEffect.SkillChargeValue();
      // The per-type maps are merged through the base-class helper one content at a time, rather
      // than summed here.
      this.MergeTypeRateMap<AilmentType>(this.AilmentTypeHitRateMap,          statusEffect.ailmentTypeHitRate);
      this.MergeTypeRateMap<AilmentType>(this.AilmentTypeResistIgnoreRateMap, statusEffect.ailmentTypeResistIgnoreRate);
      this.MergeTypeRateMap<Unit.Attribute.TypeName>(this.AttributeTypeAttackRateMap,    statusEffect.attributeTypeAttackRate);
    }
  }

  /// <summary>
  /// 攻撃上昇値を取得.
  /// </summary>
  /// <returns></returns>
  public float GetAttackRate(int chainCount)
  {
    // The rate, critical, charge and per-type getters all go through ComputeChainValue; the two
    // Value getters use the int variant.
    return this.ComputeChainValue( this.AttackRate, chainCount );
  }
  public int GetAttackValue(int chainCount)
  {
    return this.ComputeChainValueToInt( this.AttackValue, chainCount );
  }

  /// <summary>
  /// スキル発動率上昇値を取得.
  /// </summary>
  /// <returns></returns>
  public float GetCriticalRate(int chainCount)
  {
    return this.ComputeChainValue( this.CriticalRate, chainCount );
  }

  /// <summary>
  /// クリダメ上昇値を取得.
  /// </summary>
  /// <returns></returns>
  public float GetCriticalDmgRate(int chainCount)
  {
    return this.ComputeChainValue( this.CriticalDmgRate, chainCount );
  }

  /// <summary>
  /// スキル溜め上昇値を取得.
  /// </summary>
  /// <returns></returns>
  public float GetSkillChargeRate(int chainCount)
  {
    return this.ComputeChainValue( this.SkillChargeRate, chainCount );
  }
  public int GetSkillChargeValue(int chainCount)
  {
    return this.ComputeChainValueToInt( this.SkillChargeValue, chainCount );
  }

  /// <summary>
  /// 指定された状態異常の発動率上昇値を取得.
  /// </summary>
  /// <param name="type"></param>
  /// <returns></returns>
  public float GetAilmentTypeHitRate(AilmentType type, int chainCount)
  {
    // An absent type returns 0 directly instead of passing through the chain scaling.
    if(this.AilmentTypeHitRateMap.ContainsKey(type))
    {
      return this.ComputeChainValue( this.AilmentTypeHitRateMap[type], chainCount );
    }
    return 0f;
  }

  /// <summary>
  /// 指定された状態異常の耐性貫通率上昇値を取得.
  /// </summary>
  /// <param name="type"></param>
  /// <returns></returns>
  public float GetAilmentTypeResistIgnoreRate(AilmentType type, int chainCount)
  {
    if(this.AilmentTypeResistIgnoreRateMap.ContainsKey(type))
    {
      return this.ComputeChainValue( this.AilmentTypeResistIgnoreRateMap[type], chainCount );
    }
    return 0f;
  }

  /// <summary>
  /// 指定された属性の攻撃力上昇値を取得.
  /// </summary>
  /// <param name="key">属性.</param>
  /// <returns>攻撃力上昇値.</returns>
  public float GetAttributeTypeAttackRate(Unit.Attribute.TypeName key, int chainCount)
  {
    if( this.AttributeTypeAttackRateMap.ContainsKey(key) )
    {
      return this.ComputeChainValue( this.AttributeTypeAttackRateMap[key], chainCount );
    }
    return 0f;
  }

  private int ComputeChainValueToInt(int val, int chainCount)
  {
    // A negative count clamps to 0 and gives 0; with AttackValue 20 and chainCount 3, the result
    // is 60.
    return val * Mathf.Clamp( chainCount, 0, ChainStatusEffect.MAX_CHAIN_COUNT );
  }

  private float ComputeChainValue(float val, int chainCount)
  {
    // Same clamp as the int version; the clamped int is converted to float before the multiply.
    return val * Mathf.Clamp( chainCount, 0, ChainStatusEffect.MAX_CHAIN_COUNT );
  }
}
