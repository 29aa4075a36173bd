public enum ArtFilterByBaseEffect
{
	/// <summary>
	/// None is 0 and the default; effects number 1–4 in declaration order.
	/// </summary>
	None,		// なし.
	HealBP,		// BP回復.
	GPUp,		// GP獲得量UP.
	PointUp,	// ポイントアップ.
	BonusUp,	// ドロップするボーナスアップ.
}
