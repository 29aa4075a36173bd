/*
 * Gives skill charge and sphere charge points for a guard result. A result missing from a map,
 * such as Untouched, Dodge or None, gets the Miss value of 5.
 */
using UnityEngine;
using System.Collections.Generic;

public static class GuardRegulation
{
		static readonly Dictionary<GuardResult, int> GUARD_SKILL_CHARGE_MAP = new Dictionary<GuardResult, int> {
				{ GuardResult.Perfect3, 25 },
				{ GuardResult.Perfect2, 20 },
				{ GuardResult.Perfect,  15 },
				{ GuardResult.Good,     10 },
				{ GuardResult.Miss,      5 },
		};

		/// <summary>
		/// All Perfect grades give the same 20 sphere points, while skill points rise from 15 to
		/// 25.
		/// </summary>
		static readonly Dictionary<GuardResult, int> GUARD_SPHERE_CHARGE_MAP = new Dictionary<GuardResult, int> {
				{ GuardResult.Perfect3, 20 },
				{ GuardResult.Perfect2, 20 },
				{ GuardResult.Perfect,  20 },
				{ GuardResult.Good,     10 },
				{ GuardResult.Miss,      5 },
		};

		/// <summary>
		/// Example: Good gives a base of 10. With SpChargeValue 3, SkillChargeValue 2 and rate 50,
		/// the result is 10 + 3 + 2 + Percent(10, 50). The rate applies only to the base points,
		/// not to the flat bonuses.
		/// </summary>
		public static int GetSkillChargeValue (GuardResult guardResult, BattleUnit unit)
		{
				var point = GetSkillChargeValue (guardResult);
				var result = point;
				result += unit.GuardStatusEffect.SpChargeValue;
				result += unit.CommonStatusEffect.SkillChargeValue;
				result += BattleUtil.Percent (point, unit.CommonStatusEffect.SkillChargeRate);
				return ( result );
		}

		public static int GetSkillChargeValue (GuardResult result)
		{
				if (GUARD_SKILL_CHARGE_MAP.ContainsKey (result)) {
						return ( GUARD_SKILL_CHARGE_MAP [result] );
				}
				return ( GUARD_SKILL_CHARGE_MAP [GuardResult.Miss] );
		}

		public static int GetSphereChargeValue (GuardResult result)
		{
				if (GUARD_SPHERE_CHARGE_MAP.ContainsKey (result)) {
						return ( GUARD_SPHERE_CHARGE_MAP [result] );
				}
				return ( GUARD_SPHERE_CHARGE_MAP [GuardResult.Miss] );
		}
}
