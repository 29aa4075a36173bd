/*
 * Totals damage-time effects from a list of DamagingStatusEffectContent. Aggregate sums the skill
 * charge and all-attack rates and collects the non-null delay, heal-per-damage and ailment-hit
 * entries into lists. It also merges per-ailment damage multipliers into a map. The Compute
 * methods later walk the lists and keep only entries whose rate passes BattleUtil.IsHit, while the
 * getters read the multiplier map.
 */
using System.Collections.Generic;
using UnityEngine;

public sealed class DamagingStatusEffect : StatusEffectSummary<DamagingStatusEffectContent>
{
  public DamagingStatusEffect()
  {
    DelayWaitTimeRateList = new List<DelayWaitTimeRate>();
    HealPerDamageRateList = new List<HealPerDamageRate>();
    AilmentHitRateList = new List<AilmentHitRate>();
    AilmentTypeDamageBoostRateMap = new Dictionary<AilmentType, float>();
    // Must follow the collection creation, because Initialize clears them.
    this.Initialize();
  }

  // スキル溜め率増減値.
  public int SkillChargeValue { get; private set; }
  // スキル溜め率増減値.
  public float SkillChargeRate { get; private set; }
  // ダメージ増減率.
  public float AllAttackRate { get; private set; }

  // 行動遅延ターン発動率減少.
  public List<DelayWaitTimeRate> DelayWaitTimeRateList { get; private set; }
  // 攻撃ダメージ割合回復.
  public List<HealPerDamageRate> HealPerDamageRateList { get; private set; }
  // 状態異常付与効果.
  public List<AilmentHitRate> AilmentHitRateList { get; private set; }
  // 特定状態異常に対するダメージ倍率.
  public Dictionary<AilmentType, float> AilmentTypeDamageBoostRateMap { get; private set; }

  /// <summary>
  /// 初期化.
  /// </summary>
  public override void Initialize()
  {
    this.SkillChargeRate = 0f;
    this.SkillChargeValue = 0;
    this.AllAttackRate = 0f;
    this.DelayWaitTimeRateList.Clear();
    this.HealPerDamageRateList.Clear();
    this.AilmentHitRateList.Clear();
    this.AilmentTypeDamageBoostRateMap.Clear();
  }

  /// <summary>
  /// 集計処理.
  /// </summary>
  /// <param name="statusEffects">スキル効果リスト.</param>
  public override void Aggregate(List<DamagingStatusEffectContent> statusEffects)
  {
    // Adds onto the existing totals and lists, so Initialize must run before a new list is
    // aggregated, or entries appear twice.
    for(int i = 0; i < statusEffects.Count; i++)
    {
      var statusEffect = statusEffects[i];
      this.SkillChargeRate += statusEffect.skillChargeRate;
      this.SkillChargeValue += statusEffect.skillChargeValue;
      this.AllAttackRate += statusEffect.allAttackRate;
      // Contents built without the matching key leave these fields null; skipping them keeps null
      // entries out of the lists.
      if(statusEffect.delayWaitTimeRate != null)
      {
        this.DelayWaitTimeRateList.Add(statusEffect.delayWaitTimeRate);
      }
      if(statusEffect.healPerDamageRate != null)
      {
        this.HealPerDamageRateList.Add(statusEffect.healPerDamageRate);
      }
      if(statusEffect.ailmentHitRate != null)
      {
        this.AilmentHitRateList.Add(statusEffect.ailmentHitRate);
      }
      this.MergeTypeRateMap<AilmentType>(this.AilmentTypeDamageBoostRateMap, statusEffect.ailmentTypeDamageBoostRate);
    }
  }

  /// <summary>
  /// 行動遅延ターンの計算.
  /// </summary>
  /// <returns></returns>
  public int ComputeDelayWaitTime()
  {
    var retVal = 0;
    foreach(var value in this.DelayWaitTimeRateList)
    {
      // Each entry is tested on its own Rate, and only passing entries add their Value.
      if(BattleUtil.IsHit(value.Rate))
      {
        retVal += value.Value;
      }
    }
    // The summed turn count is scaled by 100: passing values 1 and 2 return 300.
    return retVal * 100;
  }

  /// <summary>
  /// 攻撃ダメージHP回復割合の計算.
  /// </summary>
  /// <returns></returns>
  public float ComputeHealPerDamageRate()
  {
    var retVal = 0f;
    foreach(var value in this.HealPerDamageRateList)
    {
      if(BattleUtil.IsHit(value.Rate))
      {
        retVal += value.Value;
      }
    }
    return retVal;
  }

  /// <summary>
  /// 指定された状態異常に対するダメージ倍率を取得.
  /// </summary>
  /// <param name="targetUnit"></param>
  /// <returns></returns>
  public float GetAilmentTypeDamageBoostRate(BattleUnit targetUnit)
  {
    // Starts at 1 and adds only the part of each multiplier above 1, for ailments the target has.
    // Multipliers 1.5 and 1.2 give 1.7, while 0.8 adds nothing.
    var retVal = 1f;
    foreach(var value in this.AilmentTypeDamageBoostRateMap)
    {
      if(targetUnit.Ailment.HasAilmentType(value.Key))
      {
        retVal += Mathf.Max( value.Value - 1f, 0.0f );
      }
    }
    return retVal;
  }

  /// <summary>
  /// 指定された状態異常に対するダメージ倍率を取得.
  /// </summary>
  /// <param name="type"></param>
  /// <returns></returns>
  public float GetAilmentTypeDamageBoostRate(AilmentType type)
  {
    // Returns the raw stored multiplier, and 0 rather than 1 when the type is absent.
    if(this.AilmentTypeDamageBoostRateMap.ContainsKey(type))
    {
      return this.AilmentTypeDamageBoostRateMap[type];
    }
    return 0f;
  }
}
