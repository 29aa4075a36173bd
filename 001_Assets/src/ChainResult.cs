public enum ChainResult
{
	None = 0,
	Success = 1,    // 成功
	/// <summary>
	/// Implicit values continue from Success: Fail is 2 and Expire is 3.
	/// </summary>
	Fail,           // 失敗
	Expire,         // 期限切れ
}
