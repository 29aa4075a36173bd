/*
 * Holds a guild's battle record: win, lose and draw counts, current and best streaks, rank, best
 * GR and a list of past battles. Either construct it from a response, or use the empty constructor
 * and call FromResponse later. Until then, History is null and the counts are zero.
 */
using System.Collections.Generic;

public class GuildBattleHistory
{
    public GuildBattleHistory()
    {
    }

    public GuildBattleHistory(API.GuildBattleHistoryResponse response)
    {
        FromResponse(response);
    }

    public int DrawCount { get; private set; }
    public int GuildId { get; private set; }
    public List<GuildBattleHistoryData> History { get; private set; }
    public int LoseCount { get; private set; }
    public int MaxGr { get; private set; }
    public int RankId { get; private set; }
    public string RankName { get; private set; }
    public int WinCount { get; private set; }
    public int CurrentSuccessiveWinCount { get; private set; }
    public int MaxSuccessiveWinCount { get; private set; }

    public void FromResponse(API.GuildBattleHistoryResponse response)
    {
        DrawCount = response.DrawCount;
        GuildId = response.GuildId;

        // History is rebuilt as a new list on every call, so earlier entries are dropped rather
        // than merged. Each response entry becomes one GuildBattleHistoryData.
        History = new List<GuildBattleHistoryData>();
        foreach (var data in response.History)
        {
            var history = new GuildBattleHistoryData(data);
            History.Add(history);
        }

        LoseCount = response.LoseCount;
        MaxGr = response.MaxGr;
        RankId = response.RankId;
        RankName = response.RankName;
        WinCount = response.WinCount;
        CurrentSuccessiveWinCount = response.CurrentSuccessiveWinCount;
        MaxSuccessiveWinCount = response.MaxSuccessiveWinCount;
    }
}
