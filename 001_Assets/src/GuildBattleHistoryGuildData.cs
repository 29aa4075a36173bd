/// <summary>
/// Holds one guild's summary within a past battle: GP, GR, ids, names and a unit id. The response
/// constructor fills every field at once, while the empty constructor leaves the defaults until
/// FromResponse runs.
/// </summary>
public class GuildBattleHistoryGuildData
{
    public GuildBattleHistoryGuildData()
    {
    }

    public GuildBattleHistoryGuildData(API.GuildBattleHistoryGuildDataResponse response)
    {
        FromResponse(response);
    }

    public int Gp { get; private set; }
    public int Gr { get; private set; }
    public int GuildId { get; private set; }
    public string GuildName { get; private set; }
    public int RankId { get; private set; }
    public string RankName { get; private set; }
    public int UnitId { get; private set; }

    public void FromResponse(API.GuildBattleHistoryGuildDataResponse response)
    {
        Gp = response.Gp;
        Gr = response.Gr;
        GuildId = response.GuildId;
        GuildName = response.GuildName;
        RankId = response.RankId;
        RankName = response.RankName;
        UnitId = response.UnitId;
    }
}
