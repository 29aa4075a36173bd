/// <summary>
/// Battle outcome values; zero, the default value, is None.
/// </summary>
public enum BattleResult
{
	None						= 0,
	Win							= 1,
	Lose						= 2,
	DisconnectedFromHost		= 3
}
