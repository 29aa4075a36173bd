public enum UnitMotionType
{
	None	= 0,
	Normal	= 1,	// 通常(待機).
	Attack	= 2,	// 攻撃.
	Skill	= 3,	// スキル.
}
