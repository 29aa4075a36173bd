public enum CompositeSuccessType
{
	/// <summary>
	/// Failure is 0 and the default, so an unset result reads as failure.
	/// </summary>
	None		= 0,	// 失敗.
	Success		= 1,	// 成功.
	GreatSuccess = 2,	// 大成功.
	SuperSuccess = 3,	// 超成功.
	Skill		= 4		// 連鎖成功.
}
