/// <summary>
/// Holds one past battle: its title, summaries for both guilds and a result code stored from this
/// guild's side. GetSelfGuildResult casts the code directly. GetEnemyGuildResult mirrors it: Win
/// becomes Lose, Lose becomes Win, Draw stays Draw, and any other code gives Unknown. FromResponse
/// builds a new summary object for each guild on every call.
/// </summary>
public class GuildBattleHistoryData
{
    public GuildBattleHistoryData()
    {
    }

    public GuildBattleHistoryData(API.GuildBattleHistoryDataResponse response)
    {
        FromResponse(response);
    }

    public GuildBattleHistoryGuildData EnemyGuild { get; private set; }
    public int Result { get; private set; }
    public GuildBattleHistoryGuildData SelfGuild { get; private set; }
    public string Title { get; private set; }

    public void FromResponse(API.GuildBattleHistoryDataResponse response)
    {
        EnemyGuild = new GuildBattleHistoryGuildData(response.EnemyGuild);
        Result = response.Result;
        SelfGuild = new GuildBattleHistoryGuildData(response.SelfGuild);
        Title = response.Title;
    }

    public GuildBattleHistoryResult GetSelfGuildResult()
    {
        return (GuildBattleHistoryResult)Result;
    }

    public GuildBattleHistoryResult GetEnemyGuildResult()
    {
        switch ((GuildBattleHistoryResult)Result)
        {
            case GuildBattleHistoryResult.Win:
                return GuildBattleHistoryResult.Lose;

            case GuildBattleHistoryResult.Lose:
                return GuildBattleHistoryResult.Win;

            case GuildBattleHistoryResult.Draw:
                return GuildBattleHistoryResult.Draw;

            default:
                break;
        }

        return GuildBattleHistoryResult.Unknown;
    }
}
