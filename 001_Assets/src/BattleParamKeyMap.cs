using System;
using System.Collections.Generic;

/// <summary>
/// スキル・アビリティ・敵行動などの効果パラメータ(BattleParamKey ごとの数値).
/// マスターのキーは番号か名前(snake_case も可)で受け付ける.
/// </summary>
public class BattleParamKeyMap
{
	static Dictionary<string, BattleParamKey> nameMap;

	readonly Dictionary<BattleParamKey, float> valueMap = new Dictionary<BattleParamKey, float>();

	public BattleParamKeyMap()
	{
	}

	public BattleParamKeyMap(Dictionary<string, object> hash)
	{
		if (hash == null) {
			return;
		}
		foreach (var pair in hash) {
			BattleParamKey key;
			if (TryParseKey(pair.Key, out key)) {
				valueMap[key] = ToFloat(pair.Value);
			}
		}
	}

	static bool TryParseKey(string text, out BattleParamKey key)
	{
		int number;
		if (int.TryParse(text, out number)) {
			key = (BattleParamKey)number;
			return Enum.IsDefined(typeof(BattleParamKey), key);
		}

		if (nameMap == null) {
			nameMap = new Dictionary<string, BattleParamKey>();
			foreach (BattleParamKey value in Enum.GetValues(typeof(BattleParamKey))) {
				nameMap[NormalizeName(value.ToString())] = value;
			}
		}
		return nameMap.TryGetValue(NormalizeName(text), out key);
	}

	static string NormalizeName(string name)
	{
		return name.Replace("_", string.Empty).ToLowerInvariant();
	}

	static float ToFloat(object value)
	{
		if (value == null) {
			return 0f;
		}
		if (value is bool) {
			return (bool)value ? 1f : 0f;
		}
		return Convert.ToSingle(value);
	}

	public bool ContainsKey(BattleParamKey key)
	{
		return valueMap.ContainsKey(key);
	}

	public void SetValue(BattleParamKey key, float value)
	{
		valueMap[key] = value;
	}

	public float GetValueObject(BattleParamKey key)
	{
		return GetFloat(key);
	}

	public float GetFloat(BattleParamKey key, float defaultValue = 0f)
	{
		float value;
		return valueMap.TryGetValue(key, out value) ? value : defaultValue;
	}

	public int GetInt(BattleParamKey key, int defaultValue = 0)
	{
		float value;
		return valueMap.TryGetValue(key, out value) ? (int)Math.Round(value) : defaultValue;
	}

	/// <summary>
	/// other の値で上書きする.
	/// </summary>
	public void CopyFrom(BattleParamKeyMap other)
	{
		foreach (var pair in other.valueMap) {
			valueMap[pair.Key] = pair.Value;
		}
	}

	/// <summary>
	/// other の値を足し合わせる.
	/// </summary>
	public void Add(BattleParamKeyMap other)
	{
		foreach (var pair in other.valueMap) {
			valueMap[pair.Key] = GetFloat(pair.Key) + pair.Value;
		}
	}

	public void Serialize(Photon.CustomTypeBuffer buffer)
	{
		buffer.WriteShort((short)valueMap.Count);
		foreach (var pair in valueMap) {
			buffer.WriteShort((short)pair.Key);
			buffer.WriteFloat(pair.Value);
		}
	}

	public void Deserialize(Photon.CustomTypeBuffer buffer)
	{
		valueMap.Clear();
		int count = buffer.ReadShort();
		for (int i = 0; i < count; i++) {
			var key = (BattleParamKey)buffer.ReadShort();
			valueMap[key] = buffer.ReadFloat();
		}
	}

	/// <summary>
	/// ダメージを与える効果か.
	/// </summary>
	public bool HasDamage()
	{
		return ContainsKey(BattleParamKey.DmgRate)
			|| ContainsKey(BattleParamKey.DmgFixedValue)
			|| ContainsKey(BattleParamKey.DmgPerTargetCurrent)
			|| ContainsKey(BattleParamKey.DmgPerTargetMax)
			|| ContainsKey(BattleParamKey.DmgPerSelfCurrent)
			|| ContainsKey(BattleParamKey.DmgPerSelfMax);
	}

	/// <summary>
	/// 状態異常を付与する効果か.
	/// </summary>
	public bool HasAilment()
	{
		return ContainsKey(BattleParamKey.AilmentId);
	}

	/// <summary>
	/// 効果対象を直接指定しているか.
	/// </summary>
	public bool HasTarget()
	{
		return ContainsKey(BattleParamKey.TargetId);
	}

	/// <summary>
	/// 発動条件を持つか.
	/// </summary>
	public bool HasTrigger()
	{
		return ContainsKey(BattleParamKey.TriggerHpMax)
			|| ContainsKey(BattleParamKey.TriggerHpMin)
			|| ContainsKey(BattleParamKey.TriggerTurnCountGreater)
			|| ContainsKey(BattleParamKey.TriggerTurnCountLess);
	}

	public int Count { get { return GetInt(BattleParamKey.Count); } }
	public float Rate { get { return GetFloat(BattleParamKey.Rate); } }
	public int TargetId { get { return GetInt(BattleParamKey.TargetId); } }
	public int TargetRealmId { get { return GetInt(BattleParamKey.TargetRealmId); } }
	public int TargetAttributeId { get { return GetInt(BattleParamKey.TargetAttributeId); } }
	public int TargetUnittypeId { get { return GetInt(BattleParamKey.TargetUnittypeId); } }
	public float DmgRate { get { return GetFloat(BattleParamKey.DmgRate); } }
	public int DmgFixedValue { get { return GetInt(BattleParamKey.DmgFixedValue); } }
	public float DmgPerTargetCurrent { get { return GetFloat(BattleParamKey.DmgPerTargetCurrent); } }
	public float DmgPerTargetMax { get { return GetFloat(BattleParamKey.DmgPerTargetMax); } }
	public float DmgPerSelfCurrent { get { return GetFloat(BattleParamKey.DmgPerSelfCurrent); } }
	public float DmgPerSelfMax { get { return GetFloat(BattleParamKey.DmgPerSelfMax); } }
	public float HealRate { get { return GetFloat(BattleParamKey.HealRate); } }
	public int HealFixedValue { get { return GetInt(BattleParamKey.HealFixedValue); } }
	public float HealPerCurrent { get { return GetFloat(BattleParamKey.HealPerCurrent); } }
	public float HealPerMax { get { return GetFloat(BattleParamKey.HealPerMax); } }
	public float HealPerDmg { get { return GetFloat(BattleParamKey.HealPerDmg); } }
	public int AilmentId { get { return GetInt(BattleParamKey.AilmentId); } }
	public float AilmentRate { get { return GetFloat(BattleParamKey.AilmentRate); } }
	public int CureBadStatusCount { get { return GetInt(BattleParamKey.CureBadStatusCount); } }
	public int CureDebuffCount { get { return GetInt(BattleParamKey.CureDebuffCount); } }
	public float HealLossRate { get { return GetFloat(BattleParamKey.HealLossRate); } }
	public float BuffHpRate { get { return GetFloat(BattleParamKey.BuffHpRate); } }
	public int BuffHpValue { get { return GetInt(BattleParamKey.BuffHpValue); } }
	public float BuffAttackRate { get { return GetFloat(BattleParamKey.BuffAttackRate); } }
	public int BuffAttackValue { get { return GetInt(BattleParamKey.BuffAttackValue); } }
	public float BuffSpeedRate { get { return GetFloat(BattleParamKey.BuffSpeedRate); } }
	public int BuffSpeedValue { get { return GetInt(BattleParamKey.BuffSpeedValue); } }
	public float BuffDefenseRate { get { return GetFloat(BattleParamKey.BuffDefenseRate); } }
	public float BuffAilmentRate { get { return GetFloat(BattleParamKey.BuffAilmentRate); } }
	public float BuffCriticalRate { get { return GetFloat(BattleParamKey.BuffCriticalRate); } }
	public float DebuffHpRate { get { return GetFloat(BattleParamKey.DebuffHpRate); } }
	public int DebuffHpValue { get { return GetInt(BattleParamKey.DebuffHpValue); } }
	public float DebuffAttackRate { get { return GetFloat(BattleParamKey.DebuffAttackRate); } }
	public int DebuffAttackValue { get { return GetInt(BattleParamKey.DebuffAttackValue); } }
	public float DebuffSpeedRate { get { return GetFloat(BattleParamKey.DebuffSpeedRate); } }
	public int DebuffSpeedValue { get { return GetInt(BattleParamKey.DebuffSpeedValue); } }
	public float DebuffDefenseRate { get { return GetFloat(BattleParamKey.DebuffDefenseRate); } }
	public float DebuffAilmentResistRate { get { return GetFloat(BattleParamKey.DebuffAilmentResistRate); } }
	public float DebuffCriticalRate { get { return GetFloat(BattleParamKey.DebuffCriticalRate); } }
	public int SelfHateChangeValue { get { return GetInt(BattleParamKey.SelfHateChangeValue); } }
	public int AllyHateChangeValue { get { return GetInt(BattleParamKey.AllyHateChangeValue); } }
	public float TriggerHpMax { get { return GetFloat(BattleParamKey.TriggerHpMax); } }
	public float TriggerHpMin { get { return GetFloat(BattleParamKey.TriggerHpMin); } }
	public int CutWtValue { get { return GetInt(BattleParamKey.CutWtValue); } }
	public int DelayWtValue { get { return GetInt(BattleParamKey.DelayWtValue); } }
	public int TargetAilmentType { get { return GetInt(BattleParamKey.TargetAilmentType); } }
	public int TargetAilmentSeries { get { return GetInt(BattleParamKey.TargetAilmentSeries); } }
	public float ResistAilmentRate { get { return GetFloat(BattleParamKey.ResistAilmentRate); } }
	public float HealBoostRate { get { return GetFloat(BattleParamKey.HealBoostRate); } }
	public float AddCriticalRate { get { return GetFloat(BattleParamKey.AddCriticalRate); } }
	public float GuardBoostRate { get { return GetFloat(BattleParamKey.GuardBoostRate); } }
	public float GuardHealRate { get { return GetFloat(BattleParamKey.GuardHealRate); } }
	public float GuardReflectRate { get { return GetFloat(BattleParamKey.GuardReflectRate); } }
	public int GuardCutWtValue { get { return GetInt(BattleParamKey.GuardCutWtValue); } }
	public int GuardGainSkillptValue { get { return GetInt(BattleParamKey.GuardGainSkillptValue); } }
	public float BuffSkillChargeRate { get { return GetFloat(BattleParamKey.BuffSkillChargeRate); } }
	public int BuffSkillChargeValue { get { return GetInt(BattleParamKey.BuffSkillChargeValue); } }
	public float DebuffSkillChargeRate { get { return GetFloat(BattleParamKey.DebuffSkillChargeRate); } }
	public int DebuffSkillChargeValue { get { return GetInt(BattleParamKey.DebuffSkillChargeValue); } }
	public int TargetSphereType { get { return GetInt(BattleParamKey.TargetSphereType); } }
	public float SphereIncidenceUpRate { get { return GetFloat(BattleParamKey.SphereIncidenceUpRate); } }
	public int TargetGroupId { get { return GetInt(BattleParamKey.TargetGroupId); } }
	public bool IsSuicide { get { return GetInt(BattleParamKey.IsSuicide) != 0; } }
	public float AllAttackRate { get { return GetFloat(BattleParamKey.AllAttackRate); } }
	public float AbilityDmgBoost { get { return GetFloat(BattleParamKey.AbilityDmgBoost); } }
	public int DmgLimit { get { return GetInt(BattleParamKey.DmgLimit, int.MaxValue); } }
	public float CriticalDmgRate { get { return GetFloat(BattleParamKey.CriticalDmgRate); } }
	public float AttributeAttackRate { get { return GetFloat(BattleParamKey.AttributeAttackRate); } }
	public float AttributeDefenseRate { get { return GetFloat(BattleParamKey.AttributeDefenseRate); } }
	public int SpDmgFixedValue { get { return GetInt(BattleParamKey.SpDmgFixedValue); } }
	public float SpDmgPerTargetMax { get { return GetFloat(BattleParamKey.SpDmgPerTargetMax); } }
	public int ReviveAllyCount { get { return GetInt(BattleParamKey.ReviveAllyCount); } }
	public float ReviveAllyPerMax { get { return GetFloat(BattleParamKey.ReviveAllyPerMax); } }
	public int TriggerTurnCountGreater { get { return GetInt(BattleParamKey.TriggerTurnCountGreater); } }
	public int TriggerTurnCountLess { get { return GetInt(BattleParamKey.TriggerTurnCountLess); } }
	public int RemoveBuffCount { get { return GetInt(BattleParamKey.RemoveBuffCount); } }
}
