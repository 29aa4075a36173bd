public enum TurnBonusType
{
	None,			// ボーナスなし.
	Heal,			// HP回復.
	ChargeSp,		// SPチャージ.
	ReduceWaitTime,	// 待ち時間短縮.
}
