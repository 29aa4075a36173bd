/// <summary>
/// Byte-backed ailment series with the same names as AilmentId except DeadlyPoison, so each value
/// from Paralyze on is one lower, e.g. GuardSphere 27 versus 28; zero, the default, is None.
/// </summary>
public enum AilmentSeries : byte
{
	// なし
	None					= 0,

	// 状態異常
	Poison					= 1,
	Paralyze				= 2,
	Sleep					= 3,
	Seal					= 4,
	Blind					= 5,
	Sickness				= 6,
	Curse					= 7,
	Break					= 8,

	// バフ
	BuffHp					= 9,
	BuffAttack				= 10,
	BuffSpeed				= 11,
	BuffDefense				= 12,
	BuffSp					= 13,
	BuffCritical			= 14,

	// デバフ
	DebuffHp				= 15,
	DebuffAttack			= 16,
	DebuffSpeed				= 17,
	DebuffDefense			= 18,
	DebuffSp				= 19,
	DebuffCritical			= 20,

	// 特殊状態異常
	Provocation				= 21,	// 挑発
	Hiding					= 22,	// 潜伏
	Guts					= 23,	// 根性
	Regeneration			= 24,	// 再生
	Refrection				= 25,	// 反射
	PowerSphere				= 26,	// 超スキルゲージ
	GuardSphere				= 27	// 超ガードBP
}
