public enum BonusCategory
{
	/// <summary>
	/// Starts at 1; 0 is no member, so an unset field matches none.
	/// </summary>
	Weekly			= 1,	// 今週のクリア報酬.
	Win				= 2,	// 勝利報酬.
	Successive		= 3,	// 連勝報酬.
}
