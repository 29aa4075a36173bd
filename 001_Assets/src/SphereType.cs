public enum SphereType
{
	None	= 0,
	Attack	= 1,	// 敵全体に攻撃.
	Heal	= 2,	// 味方全体を回復.
	Charge	= 3,	// 味方全体のスキルゲージを溜める.
}
