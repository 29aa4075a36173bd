/*
 * Describes one entry in the turn order: an id, type, wait time, priority and result, plus the
 * acting and target unit ids. Turns sort by CompareTo and go over the network through Serialize
 * and Deserialize, which must keep the same field order and widths.
 */
using UnityEngine;
using System;
using Photon;

public class Turn : ICustomType, IComparable<Turn> {
	public Turn() {
	}

	public Turn(TurnType type, int waitTime, int partyIndex = 0) {
		this.Id = PhotonPropertyUtil.GenerateUniqueId();
		this.Type = type;
		this.WaitTime = waitTime;
		this.Priority = ComputePriority(type, partyIndex);
		this.Result = TurnResult.None;
	}

	public int Id { get; private set; }

	public TurnType Type { get; private set; }

	public short Priority { get; private set; }

	public int WaitTime { get; set; }

	public int SourceUnitId { get; private set; }

	public int TargetUnitId { get; set; }

	public TurnResult Result { get; set; }

	public bool IsUnitTurn {
		get { return Type == TurnType.Hero || Type == TurnType.Monster; }
	}

	public bool HasResult {
		get { return Result != TurnResult.None; }
	}

	public bool HasBonus {
		get { return false; }
	}

	public Turn Clone() {
		// Copies every property, including SourceUnitId, which outside this class is set only by
		// the generator methods.
		var clone = new Turn();
		clone.Id = this.Id;
		clone.Type = this.Type;
		clone.WaitTime = this.WaitTime;
		clone.Priority = this.Priority;
		clone.Result = this.Result;
		clone.SourceUnitId = this.SourceUnitId;
		clone.TargetUnitId = this.TargetUnitId;
		return clone;
	}
	
	/// <summary>
	/// True only when the unit is non-null and controllable.
	/// </summary>
	public bool IsControllable {
		get {
			BattleUnit unit = this.GetUnit();
			if ( unit != null && unit.IsControllable ) {
				return true;
			}
			return false;
		}
	}

	public override string ToString() {
		return string.Format("Turn: {{ Id={0}, Type={1}, WaitTime={2}, Priority={3}, Result={4}, SourceUnit={5}, TargetUnit={6} }}",
			this.Id, this.Type, this.WaitTime, this.Priority, this.Result, this.SourceUnitId, this.TargetUnitId
		);
	}

	public int CompareTo(Turn other) {
		// Turns with a result come first, then lower WaitTime, then lower Priority. Example: two
		// waits of 50 with priorities 0x21 and 0x10 put the 0x10 turn first.
		if ( this.HasResult != other.HasResult ) {
			return this.HasResult ? -1 : 1;
		}
		if ( this.WaitTime != other.WaitTime ) {
			return this.WaitTime - other.WaitTime;
		}
		return this.Priority - other.Priority;
	}

	public void Serialize(CustomTypeBuffer buffer) {
		buffer.WriteInt(this.Id);
		// Type and Result are written as single bytes, so their values must fit 0 to 255.
		buffer.WriteByte((byte)this.Type);
		buffer.WriteShort(this.Priority);
		buffer.WriteInt(this.WaitTime);
		buffer.WriteInt(this.SourceUnitId);
		buffer.WriteInt(this.TargetUnitId);
		buffer.WriteByte((byte)this.Result);
	}

	public void Deserialize(CustomTypeBuffer buffer) {
		this.Id = buffer.ReadInt();
		this.Type = (TurnType)buffer.ReadByte();
		this.Priority = buffer.ReadShort();
		this.WaitTime = buffer.ReadInt();
		this.SourceUnitId = buffer.ReadInt();
		this.TargetUnitId = buffer.ReadInt();
		this.Result = (TurnResult)buffer.ReadByte();
	}


	public static Turn GenerateUnitTurn(TurnType type, int waitTime, int sourceUnitId, int partyIndex) {
		var turn = new Turn(type, waitTime, partyIndex);
		turn.SourceUnitId = sourceUnitId;
		return turn;
	}

	public static Turn GenerateUnitTurn(TurnType type, BattleUnit unit, int waitTime) {
		var turn = new Turn(type, waitTime, unit.PartyIndex);
		turn.SourceUnitId = unit.UniqueId;
		return turn;
	}

	/// <summary>
	/// Player-side units get Hero turns and all others get Monster turns, both using the unit's
	/// current wait time.
	/// </summary>
	public static Turn GenerateUnitTurn(BattleUnit unit) {
		if ( unit.IsPlayerSide ) {
			return GenerateUnitTurn(TurnType.Hero, unit, unit.WaitTime);
		}
		return GenerateUnitTurn(TurnType.Monster, unit, unit.WaitTime);
	}

	public static Turn GenerateUnitTurn(TurnType type, UnitActor actor, int waitTime) {
		return GenerateUnitTurn(type, actor.Unit, waitTime);
	}

	static short ComputePriority(TurnType type, int partyIndex) {
		// Type goes in the high four bits and party index in the low four, each masked. Example:
		// type 2 and party 1 give 0x21 = 33; party 17 wraps to 1.
		return (short)((((byte)type) << 4 & 0xf0) | (partyIndex & 0x0f));
	}
}
