/// <summary>
/// Holds one guild battle field's schedule, its enemy and its status flags, copied from a response.
/// EnemyGuild is replaced only when the response carries one, so a null keeps the previous guild.
/// GetGuildBattlePhase checks in order. Matching comes first. Then, while now lies in [BeginAt,
/// EndAt) and IsBattle is set, it splits that window at BattleBeginAt and BattleEndAt into waiting,
/// battle and totaling. Otherwise the finished flag gives Finished, and anything else gives None.
/// For example, with BeginAt 100, BattleBeginAt 200, BattleEndAt 500, EndAt 600 and now 550, the
/// phase is Totaling. The remainder methods return the seconds until battle begin or end, negative
/// once that time has passed, and 0 when the timestamp is not positive.
/// </summary>
public class GuildBattleField
{
    public int BattleBeginAt { get; private set; }

    public int BattleEndAt { get; private set; }

    public int BeginAt { get; private set; }

    public int EndAt { get; private set; }

    public int EnemyGameCount { get; private set; }

    public Guild EnemyGuild { get; private set; }

    public int EnemyWinCount { get; private set; }

    public int Id { get; private set; }

    public bool IsBattle { get; private set; }

    public bool IsFinished { get; private set; }

    public bool IsMatching { get; private set; }

    public void UpdateFromResponse(API.GuildBattleFieldResponse response)
    {
        BattleBeginAt = response.BattleBeginAt;
        BattleEndAt = response.BattleEndAt;
        BeginAt = response.BeginAt;
        EndAt = response.EndAt;
        EnemyGameCount = response.EnemyGameCount;

        if (response.EnemyGuild != null)
        {
            EnemyGuild = new Guild(response.EnemyGuild);
        }

        EnemyWinCount = response.EnemyWinCount;
        Id = response.Id;
        IsBattle = response.IsBattle;
        IsFinished = response.IsFinished;
        IsMatching = response.IsMatching;
    }

    public Guild.GuildBattlePhase GetGuildBattlePhase()
    {
        var nowTime = TimeTools.UnixTime();

        if (IsMatching)
        {
            return Guild.GuildBattlePhase.Matching;
        }

        if (BeginAt <= nowTime && nowTime < EndAt && IsBattle)
        {
            if (BeginAt <= nowTime && nowTime < BattleBeginAt)
            {
                return Guild.GuildBattlePhase.WaitBattle;
            }
            else if (BattleBeginAt <= nowTime && nowTime < BattleEndAt)
            {
                return Guild.GuildBattlePhase.Battle;
            }
            else if (BattleEndAt <= nowTime && nowTime <= EndAt)
            {
                return Guild.GuildBattlePhase.Totaling;
            }
        }

        if (IsFinished)
        {
            return Guild.GuildBattlePhase.Finished;
        }

        return Guild.GuildBattlePhase.None;
    }

    public int GetRemainderTimeForGuildBattleBegin()
    {
        if (BattleBeginAt > 0)
        {
            long now = TimeTools.UnixTime();
            return (int)(BattleBeginAt - now);
        }
        return 0;
    }

    public int GetRemainderTimeForGuildBattleEnd()
    {
        if (BattleEndAt > 0)
        {
            long now = TimeTools.UnixTime();
            return (int)(BattleEndAt - now);
        }
        return 0;
    }
}
