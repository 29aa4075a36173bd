public enum TurnType : byte
{
	None	= 0,
	Hero	= 1,	// 味方ユニットの手番.
	Monster	= 2,	// 敵ユニットの手番.
	Enemy	= 2,
}
