/*
 * Selects the target units of a common effect by chaining two filters over a unit list. The target
 * type, replaced by the param's own target id when it has one, first picks which party counts as
 * the target side: the own party for Ally types, the opposite party for Enemy types. A second
 * selector then narrows the result to one random unit, or by attribute, realm, job type or group.
 * Each call copies TargetFilter.Empty, sets its two delegate fields, and lets SelectTargetUnits
 * apply them in turn. The caller side is fixed to Player, so Ally types match Player units and
 * Enemy types match Enemy units.
 */
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 戦闘のユニットに関するユーティリティ
/// </summary>
public static class BattleUnitUtil {
	
	/// <summary>
	/// Shared shape of the party and target selectors: each takes a unit sequence and returns a
	/// filtered one.
	/// </summary>
	private delegate IEnumerable<BattleUnit> TargetUnitSelector(IEnumerable<BattleUnit> units);
	
	/// <summary>
	/// エフェクトシーケンスキー用の選択関数
	/// </summary>
	public static IEnumerable<BattleUnit> SelectTargetUnitsForCommonEffect(IEnumerable<BattleUnit> units, UnitTargetType targetType, BattleParamKeyMap param) {
		// 自分がプレイヤー表なので
		return SelectTargetUnitsCore(units, UnitPartyType.Player, GetCurrentTargetType(targetType, param), param, _units => _units.Sample().ToEnumerable());
	}

	/// <summary>
	/// A param carrying its own target overrides the passed target type, and its TargetId is cast
	/// straight to UnitTargetType.
	/// </summary>
	private static UnitTargetType GetCurrentTargetType(UnitTargetType targetType, BattleParamKeyMap param) {
		if (param != null && param.HasTarget()) {
			return (UnitTargetType)param.TargetId;
		}

		return targetType;
	}

	private static TargetFilter GetTargetFilter() {
		// TargetFilter is a struct, so this returns a copy of the static Empty, and setting fields
		// on the copy leaves Empty unchanged.
		return TargetFilter.Empty;
	}

	/// <summary>
	/// ターゲットタイプ選択処理のコア部分
	/// 
	/// 「対象のパーティタイプ」から True/False で検出する方法もあるが
	/// 「対象になるパーティタイプ」を定義しておき、
	/// True だけで検出する方法を取った
	/// </summary>
	private static IEnumerable<BattleUnit> SelectTargetUnitsCore(IEnumerable<BattleUnit> units,
																UnitPartyType sourcePartyType, UnitTargetType targetType,
																BattleParamKeyMap param, TargetUnitSelector singleSelector) {
		// The single selector runs on units already narrowed to the target party, so EnemySingle
		// samples only among Enemy units.
		var targetFilter = GetTargetFilter();
		
		// 第1フィルタ パーティタイプの確定
		targetFilter.SetPartyTypeFilter(sourcePartyType, targetType);
		
		// 第2フィルタ ターゲットタイプを確定
		targetFilter.SetTargetTypeFilter(targetType, param, singleSelector);
		
		// 第3フィルタ 指定が無い場合は空を返す

		return targetFilter.SelectTargetUnits(units);
	}
	
	/// <summary>
	/// Holds two optional selectors. SelectTargetUnits skips a null one, so the default value
	/// passes units through unfiltered.
	/// </summary>
	private struct TargetFilter {
		public static TargetFilter Empty = new TargetFilter();

		public TargetUnitSelector partySelector;
		public TargetUnitSelector targetSelector;

		private static TargetUnitSelector _emptySelector;
		public static TargetUnitSelector EmptySelector {
			get {
				if (_emptySelector == null) {
					// Built on first use and cached. Its where clause is false, so the query
					// always yields an empty sequence.
					_emptySelector = units => from _unit in units where false select _unit;
				}
				return _emptySelector;
			}
		}
		
		/// <summary>
		/// ターゲット陣営判定設定
		/// </summary>
		public void SetPartyTypeFilter(UnitPartyType sourcePartyType, UnitTargetType targetType) {
			// Target types outside both lists leave this as None. Because x & None is None, the
			// party selector then drops every unit.
			var targetUnitType = UnitPartyType.None;
			switch (targetType) {
				case UnitTargetType.AllySingle:
				case UnitTargetType.AllyAll:
				case UnitTargetType.AllyAttribute:
				case UnitTargetType.AllyRealm:
				case UnitTargetType.AllyJobType:
				case UnitTargetType.AllyGroup:
					targetUnitType = sourcePartyType;
					break;
				case UnitTargetType.EnemySingle:
				case UnitTargetType.EnemyAll:
				case UnitTargetType.EnemyAttribute:
				case UnitTargetType.EnemyRealm:
				case UnitTargetType.EnemyJobType:
				case UnitTargetType.EnemyGroup:
					// A Player source yields Enemy. Any source other than Player or Enemy reverses
					// to None, which matches no unit.
					targetUnitType = sourcePartyType.GetReversePartyType();
					break;
			}
			// Parties are tested with bitwise AND, so a unit passes when its PartyType shares any
			// flag with the target party type.
			partySelector = units => units.Where(_ => (_.PartyType & targetUnitType) != UnitPartyType.None);
		}

		/// <summary>
		/// ターゲットタイプ判定設定
		/// </summary>
		public void SetTargetTypeFilter(UnitTargetType targetType, BattleParamKeyMap param, TargetUnitSelector singleSelector) {
			switch (targetType) {
				case UnitTargetType.AllySingle:
				case UnitTargetType.EnemySingle:
					targetSelector = singleSelector;
					break;
				case UnitTargetType.AllyAll:
				case UnitTargetType.EnemyAll:
					// A null selector makes the whole target party the result.
					targetSelector = null;
					break;
				case UnitTargetType.AllyAttribute:
				case UnitTargetType.EnemyAttribute:
					// These selectors capture param and read it only when they run, so these
					// target types need a non-null param.
					targetSelector = units => units.SelectByAttribute(param.TargetAttributeId);
					break;
				case UnitTargetType.AllyRealm:
				case UnitTargetType.EnemyRealm:
					targetSelector = units => units.SelectByRealm(param.TargetRealmId);
					break;
				case UnitTargetType.AllyJobType:
				case UnitTargetType.EnemyJobType:
					targetSelector = units => units.SelectByJobType(param.TargetUnittypeId);
					break;
				case UnitTargetType.AllyGroup:
				case UnitTargetType.EnemyGroup:
					targetSelector = units => units.SelectByUnitGroup(param.TargetGroupId);
					break;
				default:
					// Any other target type yields nothing, whatever the party filter kept.
					targetSelector = EmptySelector;
					break;
			}
		}
		
		public IEnumerable<BattleUnit> SelectTargetUnits(IEnumerable<BattleUnit> units) {
			// Both filters stay lazy, party first and then target. For example, EnemyAttribute
			// with attribute id 2 keeps Enemy units whose attribute is 2.
			var result = units;
			if (partySelector != null) {
				result = partySelector(result);
			}
			if (targetSelector != null) {
				result = targetSelector(result);
			}
			return result;
		}
	}

	/// <summary>
	/// 逆パーティタイプを取得する.
	/// </summary>
	/// <returns>The reverse party type.</returns>
	/// <param name="partyType">パーティタイプ.</param>
	public static UnitPartyType GetReversePartyType(this UnitPartyType partyType) {
		var reversePartyType = UnitPartyType.None;
		switch (partyType) {
		case UnitPartyType.Player:
			reversePartyType = UnitPartyType.Enemy;
			break;
		case UnitPartyType.Enemy:
			reversePartyType = UnitPartyType.Player;
			break;
		}
		// Only Player and Enemy swap. Every other value, None included, returns None.
		return reversePartyType;
	}
}
