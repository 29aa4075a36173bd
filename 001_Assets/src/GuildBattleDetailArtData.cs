/// <summary>
/// Holds one art entry of the detailed battle information: values copied from the response, an
/// effect object and a Unit built from them. Prepare must run before UpdateFromResponse, because
/// the update fills the Effect that Prepare creates. UpdateFromResponse also asks the GuildBattle
/// singleton to build a defense art from the unit id, a fixed 1, the level and the awake count, and
/// it replaces Unit on each call. GetAreaType maps BaseId to an area through
/// GuildBattle.ToAreaType.
/// </summary>
public class GuildBattleDetailArtData
{
    public int AwakeCount { get; private set; }

    public Unit Unit { get; private set; }

    public int BaseId { get; private set; }

    public int BaseLevel { get; private set; }

    public string BaseName { get; private set; }

    public GuildBattleArtEffectData Effect { get; private set; }

    public int Gp { get; private set; }

    public int Level { get; private set; }

    public int UnitId { get; private set; }

    public string UnitName { get; private set; }

    public int NextLevel { get; private set; }

    public float NextLevelPer { get; private set; }

    public void Prepare()
    {
        Effect = new GuildBattleArtEffectData();
    }

    public void UpdateFromResponse(API.BattleDetailArtsResponse response)
    {
        AwakeCount = response.AwakeCount;
        BaseId = response.BaseId;
        BaseLevel = response.BaseLevel;
        BaseName = response.BaseName;
        Gp = response.Gp;
        Level = response.Level;
        UnitId = response.UnitId;
        UnitName = response.UnitName;
        NextLevel = response.NextLevel;
        NextLevelPer = response.NextLevelPer;

        Effect.UpdateFromResponse(response.Effect);

        Unit = SingletonMonoBehaviour<GuildBattle>.Instance.CreateDefenseArt(response.UnitId, 1, response.Level, response.AwakeCount);
    }

    public GuildBattle.AreaType GetAreaType()
    {
        return GuildBattle.ToAreaType(BaseId);
    }
}
