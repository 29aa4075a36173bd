/// <summary>
/// Builds BGM resource paths under Sounds/Bgm, passing the given track name through Presence with a
/// default name for the battle or boss kind before formatting it into the path.
/// </summary>
public static class StageAssetPath
{
    private static readonly string DEFAULT_BATTLE_BGM = "bgm";
    private static readonly string DEFAULT_FEVER_BGM = "battle_fever";
    private static readonly string DEFAULT_BOSS_BGM = "boss";

    public static readonly string BGM_PATH_FORMAT = "Sounds/Bgm/{0}";

    public static string BattleBgmPath(string bgm)
    {
        return string.Format(BGM_PATH_FORMAT, bgm.Presence(DEFAULT_BATTLE_BGM));
    }

    public static string BossBgmPath(string bgm)
    {
        return string.Format(BGM_PATH_FORMAT, bgm.Presence(DEFAULT_BOSS_BGM));
    }
}
