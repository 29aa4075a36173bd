/// <summary>
/// Holds the normal and fever BGM asset paths, and UpdateFromResponse overwrites both together.
/// </summary>
public class GuildBattleConstResourcesData
{
    public string Path { get; private set; }

    public string FeverPath { get; private set; }

    public void UpdateFromResponse(API.BattleConstsResourcesDataResponse resopnse)
    {
        Path = resopnse.Path;
        FeverPath = resopnse.FeverPath;
    }
}
