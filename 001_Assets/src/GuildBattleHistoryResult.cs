/// <summary>
/// Guild battle history outcomes: win, lose, draw or unknown.
/// </summary>
public enum GuildBattleHistoryResult
{
	Unknown = 0,// デフォルト値は不明に
	Win = 1,
	Lose = 2,
	Draw = 3,
}
