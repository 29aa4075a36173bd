/// <summary>
/// Resource load stages, starting at Preload 0 and counting up implicitly.
/// </summary>
public enum ResourceLoadLevel
{
	Preload = 0,
	MyPage,
	Gacha,
	Story,
	Communication,
	Battle,
	GuildBattle,
}
