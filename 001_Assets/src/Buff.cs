/*
 * Models one buff or debuff on a unit: its kind, direction, remaining turns and a stack count. It
 * is built either from explicit values or from an ailment response's parameter dictionary, and
 * Apply turns the count into a bonus on the unit.
 */
using System.Collections.Generic;
using UnityEngine;

public class Buff
{
	public enum Type { Attack = 1, Damage, Heal };
	public enum Direction { Buff = 6, Debuff }
	public Type type;
	public Direction direction;
	public int turn;
	private int count;
	private readonly int BASE_BONUS = 10;

	public Buff(Type type, Direction direction, int turn, int value)
	{
		this.type = type;
		this.direction = direction;
		this.turn = turn;
		this.count = value;
	}

	public Buff(API.AilmentResponse buffResponse)
	{
		type = (Type)(int)((Dictionary<string, object>)buffResponse.Parameters)["buff_id"];
		direction = (Direction)buffResponse.TypeId;
		Count = (int)((Dictionary<string, object>)buffResponse.Parameters)["value"];
	}

	public bool IsOver
	{
		get => turn <= 0;
	}

	public int Count
	{
		get => count;
		// Caps stacks at 3, so setting 5 stores 3.
		set => count = Mathf.Min( value, 3 );
	}

	public void Apply(Unit unit)
	{
		// Count 2 gives 20, and a debuff flips it to -20.
		int value = BASE_BONUS * Count;
		if (direction == Direction.Debuff)
		{
			value = -value;
		}
		switch (type)
		{
			case Type.Attack:
				unit.AttackBonus += value;
				break;
			case Type.Damage:
				unit.DefenseBonus += value;
				break;
			case Type.Heal:
				unit.DefenceBonus += value;
				break;
		}
	}
}
