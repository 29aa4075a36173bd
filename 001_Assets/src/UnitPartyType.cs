[System.Flags]
public enum UnitPartyType
{
	None	= 0,
	Player	= 1,	// プレイヤー側.
	Friend	= 1,	// プレイヤー側(味方).
	Enemy	= 2,	// 敵側.
}
