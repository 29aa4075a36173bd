public enum ChapterState
{
	/// <summary>
	/// Explicit 0–2; Untouch is what an unset field reads as.
	/// </summary>
	Untouch = 0,    // 未挑戦
	Challenge = 1,  // 挑戦中
	Clear = 2,      // クリア
}
