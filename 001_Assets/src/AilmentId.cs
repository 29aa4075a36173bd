/// <summary>
/// Numeric ailment identifiers, grouped as ailments, buffs, debuffs and special states.
/// DeadlyPoison has no AilmentSeries entry, so from Paralyze on each value is one above the same
/// name there, e.g. Paralyze 3 versus 2.
/// </summary>
public enum AilmentId
{
	// なし
	None					= 0,

	// 状態異常
	Poison					= 1,
	DeadlyPoison			= 2,
	Paralyze				= 3,
	Sleep					= 4,
	Seal					= 5,
	Blind					= 6,
	Sickness				= 7,
	Curse					= 8,
	Break					= 9,

	// バフ
	BuffHp					= 10,
	BuffAttack				= 11,
	BuffSpeed				= 12,
	BuffDefense				= 13,
	BuffSp					= 14,
	BuffCritical			= 15,

	// デバフ
	DebuffHp				= 16,
	DebuffAttack			= 17,
	DebuffSpeed				= 18,
	DebuffDefense			= 19,
	DebuffSp				= 20,
	DebuffCritical			= 21,

	// 特殊状態異常
	Provocation				= 22,	// 挑発
	Hiding					= 23,	// 潜伏
	Guts					= 24,	// 根性
	Regeneration			= 25,	// 再生
	Refrection				= 26,	// 反射
	PowerSphere				= 27,	// 超スキルゲージ
	GuardSphere				= 28,	// 超ガードBP
}
