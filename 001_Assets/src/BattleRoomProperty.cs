/// <summary>
/// Shared property-key names for a battle room's state, turn tracking, wave progress and secret
/// codes. Property returns the long key as given, so each field equals its descriptive string, such
/// as "battleState". The second argument does not change the result.
/// </summary>
internal static class BattleRoomProperty
{
	public static readonly string BattleState = Property("battleState", "a");
	public static readonly string BattleResult = Property("battleResult", "b");
	public static readonly string CurrentTurnId = Property("currentTurnId", "c");
	public static readonly string SyncTurnId = Property("syncTurnId", "d");
	public static readonly string EndTurnId = Property("endTurnId", "e");
	public static readonly string Turns = Property("turns", "f");
	public static readonly string WaitTime = Property("waitTime", "g");
	public static readonly string WaveIndex = Property("waveIndex", "h");
	public static readonly string WavePhase = Property("wavePhase", "i");
	public static readonly string TurnSyncCount = Property("turnSyncCount", "j");
	public static readonly string SecretCodes = Property("secretCodes", "k");

	private static string Property(string key, string shortKey)
	{
		return key;
	}
}
