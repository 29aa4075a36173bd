/*
 * Mutable party used while editing a team: an ordered list of units plus a separately held Leader
 * reference. Slots are not removed; Remove puts the shared DummyUnit in the slot, and
 * AssignedUnits filters dummies back out. Slot 0 is the leader slot, so Swap and Remove update
 * Leader whenever slot 0 changes.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// （パーティ編成のための）パーティ
/// </summary>
public class Party
{
	// Constants.
	
	public static readonly int MEMBERS_MAX = 6;
	public static readonly int SELF_MEMBERS_MAX = 5;

	// Properties.
	
	public List<Unit> Units { get; private set; }

	public Unit Leader { get; private set; }

	/// <summary>
	/// 配置されたユニット
	/// </summary>
	public List<Unit> AssignedUnits {
		get { return this.Units.FindAll(unit => !unit.IsDummy); }
	}
	
	public int Count {
		get { return this.Units.Count; }
	}
	
	public List<Unit> UnitsWithoutLeader {
		// Filters by Id rather than by reference, so any unit carrying the leader's Id is left
		// out.
		get { return this.Units.FindAll(unit => unit.Id != this.Leader.Id); }
	}
	
	public UnitType Type {
		// Slot 0 decides the type of the whole party; an empty party throws here.
		get { return this.Units[0].Type; }
	}
	
	public bool IsHero {
		get { return this.Type == UnitType.Hero; }
	}
	
	public bool IsMonster {
		get { return this.Type == UnitType.Monster; }
	}

	public int AverageLevel {
		get {
			var summary = 0;
			foreach (Unit unit in this.AssignedUnits) {
				summary += unit.Level;
			}
			
			// Rounds up over non-dummy units: levels 10, 11 and 11 give 32/3 = 10.67, returned as
			// 11.
			return (int)Mathf.Ceil((float)summary / this.AssignedUnits.Count);
		}
	}

	public Party()
	{
		this.Units = new List<Unit>();
	}

	public Party(Party party)
	{
		this.Units = new List<Unit>(party.Count);
		foreach (var currnetUnit in party.Units) {
			// Only the first unit that is the source's leader, by reference, goes to the front
			// through AddLeader; the rest are appended in order. The new list holds the same Unit
			// objects, not copies of them.
			if (this.Leader == null && party.Leader == currnetUnit) {
				AddLeader(currnetUnit);
			} else {
				Add(currnetUnit);
			}
		}
	}

	// 新品のパーティを返す。
	public Party Clone()
	{
		return new Party(this);
	}

	// パーティの先頭に置く
	public void AddLeader(Unit unit)
	{
		// Inserting at 0 shifts every existing unit one slot to the right.
		Units.Insert(0, unit);
		SetLeader(unit);
	}

	// パーティの先頭を設定
	public void SetLeader(Unit unit)
	{
		this.Leader = unit;
	}

	// パーティに入れる
	public void Add(Unit unit)
	{
		this.Units.Add(unit);
	}

	// 入れ替え
	public void Swap(int index, Unit unit)
	{
		// リーダーは別枠で持つので
		if (index == 0) {
			this.SetLeader(unit);
		}

		// If the incoming unit is not already in the party, slot index is simply overwritten;
		// otherwise the two slots trade units.
		var createdIndex = this.Units.FindIndex(u => u == unit);
		if (createdIndex == -1) {
			this.Units[index] = unit;
		} else {
			var currentUnit = this.Units[index];
			this.Units[index] = unit;
			this.Units[createdIndex] = currentUnit;
			// When the incoming unit came from slot 0, the displaced unit now sits there and
			// becomes leader. For units [A,B,C], Swap(2, A) puts A in slot 2 and C in slot 0, and
			// Leader becomes C.
			if (createdIndex == 0) {
				this.SetLeader(currentUnit);
			}
		}
	}

	// 設定削除
	public void Remove(int index)
	{
		// The same shared dummy object fills every emptied slot, which keeps the list length and
		// slot positions.
		var unit = DummyUnit.SharedUnit;
		if (index == 0) {
			this.SetLeader(unit);			
		}
		this.Units[index] = unit;
	}

	// ユニット削除
	public void Remove(Unit unit)
	{
		// ヒーローが存在するかどうか
		int findIndex = this.Units.FindIndex(u => u == unit);
		// なければ
		if (findIndex == -1)
			return;
		
		// ヒーロー削除
		this.Remove(findIndex);
	}

	// パーティ全体を置き換え
	public void Replace(Party party)
	{
		this.SetLeader(party.Leader);
		// Takes the other party's list itself, not a copy, so later edits through either party
		// show in both.
		this.Units = party.Units;
	}
}
