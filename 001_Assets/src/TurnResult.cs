public enum TurnResult : byte
{
	None	= 0,	// 未実行.
	Normal	= 1,	// 実行済み.
}
