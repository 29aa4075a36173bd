/*
 * Filters and picks battle units with LINQ over any sequence of BattleUnit. The Select methods
 * return lazy Where queries on liveness, attribute, realm, job type or group. The overloads that
 * take an attribute object or an integer id convert it and forward to the typed filter. The Sample
 * and Choice methods build on these filters to pick one unit: live units first, then dying ones,
 * and finally the last element of the source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Photon;

/// <summary>
/// Unitの拡張メソッドクラス
/// </summary>
public static class BattleUnitExtensions {
	/// <summary>
	/// Unitが取れない場合はNULL_UNIT_IDを返す
	/// </summary>
	public static int TryGetUniqueId(this BattleUnit unit) {
		// A null unit yields BattleUnit.NULL_UNIT_ID instead of being dereferenced.
		if (unit == null) {
			return BattleUnit.NULL_UNIT_ID;
		}
		return unit.UniqueId;
	}

	/// <summary>
	/// 生存しているUnitを抽出
	/// </summary>
	public static IEnumerable<T> SelectLiveUnits<T>(this IEnumerable<T> source) where T : BattleUnit {
		return source.Where(unit => unit.IsLive);
	}
	
	/// <summary>
	/// 瀕死状態を含めた生存Unitを抽出
	/// </summary>
	public static IEnumerable<T> SelectWillLiveUnits<T>(this IEnumerable<T> source) where T : BattleUnit {
		return source.Where(unit => unit.IsLive || unit.IsDying);
	}

	/// <summary>
	/// 属性で抽出
	/// </summary>
	public static IEnumerable<TUnit> SelectByAttribute<TUnit>(this IEnumerable<TUnit> source, Unit.Attribute.TypeName attributeType) where TUnit : BattleUnit {
		return source.Where(unit => unit.Attr.Type == attributeType);
	}
	
	/// <summary>
	/// 属性で抽出
	/// </summary>
	public static IEnumerable<TUnit> SelectByAttribute<TUnit>(this IEnumerable<TUnit> source, Unit.Attribute attribute) where TUnit : BattleUnit {
		return source.SelectByAttribute(attribute.Type);
	}

	/// <summary>
	/// 属性で抽出
	/// </summary>
	public static IEnumerable<TUnit> SelectByAttribute<TUnit>(this IEnumerable<TUnit> source, int attributeId) where TUnit : BattleUnit {
		// The id is cast straight to the enum, so it matches only units whose attribute type has
		// that same raw value.
		return source.SelectByAttribute((Unit.Attribute.TypeName)attributeId);
	}

	/// <summary>
	/// 種族で抽出
	/// </summary>
	public static IEnumerable<TUnit> SelectByRealm<TUnit>(this IEnumerable<TUnit> source, int realmId) where TUnit : BattleUnit {
		return source.Where(unit => unit.RealmId == realmId);
	}

	/// <summary>
	/// 職種で抽出
	/// </summary>
	public static IEnumerable<TUnit> SelectByJobType<TUnit>(this IEnumerable<TUnit> source, JobType jobType) where TUnit : BattleUnit {
		return source.Where(unit => unit.JobType == jobType);
	}

	/// <summary>
	/// 職種で抽出
	/// </summary>
	public static IEnumerable<TUnit> SelectByJobType<TUnit>(this IEnumerable<TUnit> source, int jobTypeId) where TUnit : BattleUnit {
		return source.SelectByJobType((JobType)jobTypeId);
	}

	/// <summary>
	/// ユニットグループで抽出
	/// </summary>
	public static IEnumerable<TUnit> SelectByUnitGroup<TUnit>(this IEnumerable<TUnit> source, int groupId) where TUnit : BattleUnit {
		return source.Where(unit => unit.GroupId == groupId);
	}

	/// <summary>
	/// 生死を考慮して、先頭にあるユニットを返す
	/// </summary>
	public static T SampleFirst<T>(this IEnumerable<T> source) where T : BattleUnit {
		var units = source.SelectLiveUnits();
		// Count() runs the whole filtered query and First() runs it again. When any unit is live,
		// the first live one in source order wins: [dead A, live B, live C] returns B.
		if (units.Count() > 0) {
			return units.First();
		}
		
		// With no live units, the last unit that is live or dying is taken, unlike the first-live
		// rule above. For example, [dying A, dying B] returns B.
		var willLiveUnits = source.SelectWillLiveUnits();
		if (willLiveUnits.Count() > 0) {
			return willLiveUnits.Last();
		}
		
		// Last throws InvalidOperationException when the source is empty.
		return source.Last();
	}

	/// <summary>
	/// 生きてるユニットの憎悪によって対象を決める
	/// </summary>
	public static T SampleByHate<T>(this IEnumerable<T> source) where T : BattleUnit {
		// Only live units reach Dice, and each unit's CurrentHate is the value handed to it.
		return source.SelectLiveUnits().Dice(unit => unit.CurrentHate);
	}

	/// <summary>
	/// ランダムにユニットを返す。
	/// 生きてるユニットが居る場合は生きてるユニットからランダムに返す
	/// 居ない場合は、瀕死ユニットの最後の一人を返す
	/// </summary>
	public static T Sample<T>(this IEnumerable<T> source) where T : BattleUnit {
		var units = source.SelectLiveUnits();
		var unitCount = units.Count();
		if (unitCount > 0) {
			// UnityEngine.Random.Range with int arguments excludes the upper bound, so 3 live
			// units give index 0, 1 or 2.
			return units.ElementAt(UnityEngine.Random.Range(0, unitCount));
		}
		// With no live units, the last dying unit is chosen, otherwise the last unit in any state.
		// An empty source throws in Last.
		return source.LastOrDefault(unit => unit.IsDying) ?? source.Last();
	}
	
	/// <summary>
	/// HPが残っている先頭のユニットを返す
	/// 居ない場合は既定のユニット、それも死亡している場合は最後の死亡していないユニットを返す
	/// </summary>
	public static T ChoicePlayerTargetUnit<T>(this IEnumerable<T> units, T defaultUnit) where T : BattleUnit {
		foreach (var u in units) {
			// Only CurrentHp > 0 is tested here, not IsLive, and the first such unit in source
			// order is returned.
			if (u.CurrentHp > 0) {
				return u;
			}
		}
		if (defaultUnit != null && !defaultUnit.IsDead) {
			return defaultUnit;
		}
		// Last with a predicate throws when every unit is dead or the sequence is empty.
		return units.Last(unit => !unit.IsDead);
	}
}
