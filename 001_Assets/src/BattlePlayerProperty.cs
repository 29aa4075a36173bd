/// <summary>
/// Property-key names for a battle player; each field holds its long key.
/// </summary>
internal static class BattlePlayerProperty
{
	public static readonly string SecretCode = Property("secretCode", "a");

	private static string Property(string key, string shortKey)
	{
		return key;
	}
}
