public enum PoolBonusState : int
{
	/// <summary>
	/// Nothing is 0, so an unset state reads as Nothing.
	/// </summary>
	Nothing = 0,			// 何も取得できない.
	Receivable = 1,			// 現時点で受け取ることができる.
	MaxReceivable = 2,		// 現時点で受け取ることができる限界に達している.
}
