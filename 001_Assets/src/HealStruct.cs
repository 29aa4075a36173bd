/*
 * Accumulates heal parameters from BattleParamKeyMaps and turns them into a heal amount for a
 * source and target unit.
 */
using UnityEngine;

public class HealStruct {
  public bool hasValue;
  public float healRate;
  public int healFixedValue;
  public float healPerHpMax;
  public int healPerHpMaxLimit;

  public static HealStruct Create() {
    HealStruct value = new HealStruct();
    value.Clear();
    return value;
  }

  public static HealStruct Create(BattleParamKeyMap param) {
    return Create().Merge(param);
  }

  public void Clear() {
    this.healRate = 0f;
    this.healFixedValue = 0;
    this.healPerHpMax = 0f;
    this.healPerHpMaxLimit = 0;
    this.hasValue = false;
  }

  /// <summary>
  /// Values add up across merges: two params with HealFixedValue 50 each give 100. The max-HP limit
  /// instead keeps the largest DmgLimit seen, so limits of 300 and then 200 leave 300.
  /// </summary>
  public HealStruct Merge(BattleParamKeyMap param) {
    if (param.ContainsKey(BattleParamKey.HealRate)) {
      this.healRate += param.HealRate;
      this.hasValue = true;
    }
    if (param.ContainsKey(BattleParamKey.HealFixedValue)) {
      this.healFixedValue += param.HealFixedValue;
      this.hasValue = true;
    }
    if (param.ContainsKey(BattleParamKey.HealPerMax)) {
      this.healPerHpMax += param.HealPerMax;
      this.healPerHpMaxLimit = Mathf.Max(this.healPerHpMaxLimit, param.DmgLimit);
      this.hasValue = true;
    }
    return this;
  }

  /// <summary>
  /// A part counts only when it is positive. With only healFixedValue 100 set, the result is 100;
  /// the rate and max-HP parts come from BattleUtil.
  /// </summary>
  public int ComputeValue(BattleUnit sourceUnit, BattleUnit targetUnit) {
    int totalHealAmount = 0;
    if (this.healRate > 0f) {
      totalHealAmount += BattleUtil.ComputeHealAmount(sourceUnit, targetUnit, this.healRate);
    }
    if (this.healFixedValue > 0) {
      totalHealAmount += this.healFixedValue;
    }
    if (this.healPerHpMax > 0f) {
      totalHealAmount += BattleUtil.ComputeHealPerMaxAmount(targetUnit, this.healPerHpMax, this.healPerHpMaxLimit);
    }
    return totalHealAmount;
  }
}
