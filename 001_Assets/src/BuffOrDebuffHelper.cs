/*
 * Turns a battle unit's ailments into cached stat modifiers. RefreshCache sums one parameter field
 * over the ailments of each matching series and stores the totals. AttackRate, DefenseRate,
 * HpRate, SpeedRate and SpeedValue combine only those cached fields, so they keep old values until
 * RefreshCache runs again after the ailments change. Buffs and sphere effects add, and debuffs
 * subtract. HateValue comes from the unit's own ailments, or from its living allies' ailments when
 * that total is not positive.
 */
using UnityEngine;
using UniLinq;

public class BuffOrDebuffHelper : AilmentHelper
{
	public float BuffAttackRate { get; private set; }
	public float BuffDefenseRate { get; private set; }
	public float BuffHpRate { get; private set; }
	public float BuffSpeedRate { get; private set; }
	public int BuffSpeedValue { get; private set; }
	
	public float DebuffAttackRate { get; private set; }
	public float DebuffDefenseRate { get; private set; }
	public float DebuffHpRate { get; private set; }
	public float DebuffSpeedRate { get; private set; }
	public int DebuffSpeedValue { get; private set; }
	
	public float PowerSphereRate { get; private set; }
	public float GuardSphereRate { get; private set; }
	
	public int HateValue { get; private set; }

	/// <summary>
	/// With buff 0.2, power sphere 0.1 and debuff 0.15 this gives 0.15; the result goes below zero
	/// when debuffs outweigh the rest.
	/// </summary>
	public float AttackRate
	{
		get
		{
			return this.BuffAttackRate
				 + this.PowerSphereRate
				 - this.DebuffAttackRate;
		}
	}

	public float DefenseRate
	{
		get
		{
			return this.BuffDefenseRate
				 + this.GuardSphereRate
				 - this.DebuffDefenseRate;
		}
	}

	public float HpRate
	{
		get
		{
			return this.BuffHpRate
				 - this.DebuffHpRate;
		}
	}

	public float SpeedRate
	{
		get
		{
			return this.BuffSpeedRate
				 - this.DebuffSpeedRate;
		}
	}

	/// <summary>
	/// Both terms are ints, so the difference is taken in integer arithmetic before widening to
	/// float.
	/// </summary>
	public float SpeedValue
	{
		get
		{
			return this.BuffSpeedValue
				 - this.DebuffSpeedValue;
		}
	}

	/// <summary>
	/// Every cached value stays at zero until RefreshCache is first called.
	/// </summary>
	public BuffOrDebuffHelper(BattleUnit unit)
		: base(unit)
	{
	}

	/// <summary>
	/// The order of these steps does not matter: each computation reads only ailment lists, and
	/// none reads another cached value.
	/// </summary>
	public void RefreshCache()
	{
		this.BuffAttackRate   = this.ComputeBuffAttackRate();
		this.BuffDefenseRate  = this.ComputeBuffDefenseRate();
		this.BuffHpRate       = this.ComputeBuffHpRate();
		this.BuffSpeedRate    = this.ComputeBuffSpeedRate();
		this.BuffSpeedValue   = this.ComputeBuffSpeedValue();
		this.DebuffAttackRate = this.ComputeDebuffAttackRate();
		this.DebuffDefenseRate = this.ComputeDebuffDefenseRate();
		this.DebuffHpRate      = this.ComputeDebuffHpRate();
		this.DebuffSpeedRate   = this.ComputeDebuffSpeedRate();
		this.DebuffSpeedValue  = this.ComputeDebuffSpeedValue();
		this.PowerSphereRate   = this.ComputePowerSphereRate();
		this.GuardSphereRate   = this.ComputeGuardSphereRate();
		this.HateValue         = this.ComputeHateValue();
	}

	/// <summary>
	/// An empty ailment list, or one with no ailment of this series, yields 0.
	/// </summary>
	private float ComputeBuffAttackRate()
	{
		return this.AilmentList
				   .Where( ailment => ailment.Series == AilmentSeries.BuffAttack )
				   .Sum( ailment => ailment.ParamMap.BuffAttackRate );
	}

	private float ComputeBuffDefenseRate()
	{
		return this.AilmentList
				   .Where( ailment => ailment.Series == AilmentSeries.BuffDefense )
				   .Sum( ailment => ailment.ParamMap.BuffDefenseRate );
	}

	private float ComputeBuffHpRate()
	{
		return this.AilmentList
				   .Where( ailment => ailment.Series == AilmentSeries.BuffHp )
				   .Sum( ailment => ailment.ParamMap.BuffHpRate );
	}

	private float ComputeBuffSpeedRate()
	{
		return this.AilmentList
				   .Where( ailment => ailment.Series == AilmentSeries.BuffSpeed )
				   .Sum( ailment => ailment.ParamMap.BuffSpeedRate );
	}

	/// <summary>
	/// Uses the same BuffSpeed series as the rate, so one ailment can add to both.
	/// </summary>
	private int ComputeBuffSpeedValue()
	{
		return this.AilmentList
				   .Where( ailment => ailment.Series == AilmentSeries.BuffSpeed )
				   .Sum( ailment => ailment.ParamMap.BuffSpeedValue );
	}

	private float ComputeDebuffAttackRate()
	{
		return this.AilmentList
				.Where( ailment => ailment.Series == AilmentSeries.DebuffAttack )
				.Sum( ailment => ailment.ParamMap.DebuffAttackRate );
	}

	private float ComputeDebuffDefenseRate()
	{
		return this.AilmentList
				.Where( ailment => ailment.Series == AilmentSeries.DebuffDefense )
				.Sum( ailment => ailment.ParamMap.DebuffDefenseRate );
	}

	private float ComputeDebuffHpRate()
	{
		return this.AilmentList
				.Where( ailment => ailment.Series == AilmentSeries.DebuffHp )
				.Sum( ailment => ailment.ParamMap.DebuffHpRate );
	}

	private float ComputeDebuffSpeedRate()
	{
		return this.AilmentList
				.Where( ailment => ailment.Series == AilmentSeries.DebuffSpeed )
				.Sum( ailment => ailment.ParamMap.DebuffSpeedRate );
	}

	private int ComputeDebuffSpeedValue()
	{
		return this.AilmentList
				.Where( ailment => ailment.Series == AilmentSeries.DebuffSpeed )
				.Sum( ailment => ailment.ParamMap.DebuffSpeedValue );
	}

	/// <summary>
	/// Power sphere ailments carry their bonus in BuffAttackRate but are kept apart from
	/// BuffAttack, so AttackRate adds them as a separate term.
	/// </summary>
	private float ComputePowerSphereRate()
	{
		return this.AilmentList
				   .Where( ailment => ailment.Series == AilmentSeries.PowerSphere )
				   .Sum( ailment => ailment.ParamMap.BuffAttackRate );
	}

	private float ComputeGuardSphereRate()
	{
		return this.AilmentList
				   .Where( ailment => ailment.Series == AilmentSeries.GuardSphere )
				   .Sum( ailment => ailment.ParamMap.BuffDefenseRate );
	}

	/// <summary>
	/// Sums SelfHateChangeValue over the unit's own ailments; a positive total is returned,
	/// otherwise the allies' AllyHateChangeValue total replaces it. An own total of -3 with allies
	/// giving 5 returns 5; an own total of 0 with no other live allies returns 0.
	/// </summary>
	private int ComputeHateValue()
	{
		int value = this.AilmentList.Sum(ailment => ailment.ParamMap.SelfHateChangeValue);

		// The unit itself is skipped by UniqueId, so only the other live members of its ally party
		// contribute.
		return (value > 0) ?
			value :
			Battle.Instance.GetAllyParty(this.Unit).LiveUnits
				  .Where( unit => unit.UniqueId != this.Unit.UniqueId )
				  .SelectMany( unit => unit.AilmentList )
				  .Sum( ailment => ailment.ParamMap.AllyHateChangeValue );
	}
}
