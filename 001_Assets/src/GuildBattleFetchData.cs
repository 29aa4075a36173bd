/*
 * Tracks the live state of a running guild battle that is refreshed by fetch responses: remaining
 * time, GP for both sides, fever, guild abilities, user ability and capped chat and system logs.
 * Prepare must run first, because it creates every holder and a fixed-size list of guild ability
 * slots. UpdateFromResponse copies the server values and feeds each sub-holder, while UpdateTime
 * counts LocalRestTime down between fetches. The time text, the countdown check and the emphasis
 * check all read LocalRestTime. They treat two points as windows: the end of the battle, and the
 * mark OCCUPATION_BONUS_TIME seconds before it.
 */
using System.Collections.Generic;
using UniLinq;
using UnityEngine;

public class GuildBattleFetchData
{
    /// <summary>
    /// Grace period in seconds after BattleFinishedAt. IsEndedTimeOver turns true only after this
    /// period has passed.
    /// </summary>
    public readonly int END_TIME_OVER_SEC = 5 * 60; // 5分

    // 現在表示可能な最大ログ表示件数
    public static readonly int MAX_DISPLAY_COUNT_CHAT_LOG = 20;
    public static readonly int MAX_DISPLAY_COUNT_SYSTEM_LOG = 20;
    public static readonly int MAX_DISPLAY_COUNT_QUICK_SYSTEM_LOG = 4;

    public static readonly UnityEngine.Color TIME_FONT_COLOR_NORMAL = UnityEngine.Color.white;
    public static readonly UnityEngine.Color TIME_FONT_COLOR_COUNTDOWN = UnityEngine.Color.black;

    public static readonly int COUNTDOWN_TIME = 10;
    /// <summary>
    /// The remaining-seconds mark that opens a second countdown and emphasis window, used by
    /// IsCountdownTime, IsEmphasisTimeBG and GetTimeText.
    /// </summary>
    public static readonly int OCCUPATION_BONUS_TIME = 900;     // 15分

    public static readonly int EMPHASIS_BG_TIME = 180; //サーバー残り時間3分

    public int BattleFinishedAt { get; private set; }

    public int BattleRestSeconds { get; private set; }

    public GuildBattleEffectsData Effects { get; private set; }

    public GuildBattleGPData EnemyGP { get; private set; }

    public GuildBattleFeverData Fever { get; private set; }

    public List<GuildBattleGuildAbilityData> GuildAbilities { get; private set; }

    public int LastRequestAt { get; private set; }

    public List<GuildBattleLogData> SystemLogs { get; set; }

    public List<GuildBattleLogData> ChatLogs { get; set; }

    public string LastChatMessageId { get; set; }
    public string LastSystemMessageId { get; set; }

    public GuildBattleGPData AllyGP { get; private set; }

    public GuildBattleUserAbilityFetchData UserAbility { get; private set; }

    public int NecessityBp { get; private set; }

    public string BattleId { get; private set; }

    public GuildBattleBaseLevelData EnemyBaseLevel { get; private set; }

    public GuildBattleBaseLevelData AllyBaseLevel { get; private set; }

    /// <summary>
    /// Client-side countdown in seconds. UpdateTime lowers it, and a fetch resets it to the server
    /// value only when the two differ by more than one second.
    /// </summary>
    public float LocalRestTime { get; set; }

    /**
     * プロパティ.
     */

    public bool IsEndedTimeOver
    {
        get
        {
            return TimeTools.UnixTime() > BattleFinishedAt + END_TIME_OVER_SEC;
        }
    }

    public bool IsEmphasisTimeBG
    {
        get
        {
            int restTime = (int)LocalRestTime;

            if (restTime <= EMPHASIS_BG_TIME)
            {
                return true;
            }

            // Example: with 1000 seconds left, 900 <= 1000 <= 1080, so the emphasis background
            // also shows during the three minutes before the bonus mark.
            if (OCCUPATION_BONUS_TIME <= restTime && restTime <= OCCUPATION_BONUS_TIME + EMPHASIS_BG_TIME)
            {
                return true;
            }

            return false;
        }
    }

    public bool IsCountdownTime
    {
        get
        {
            // The cast truncates, so 10.9 seconds becomes 10 and already counts as countdown time.
            int restTime = (int)LocalRestTime;

            if (restTime <= COUNTDOWN_TIME)
            {
                return true;
            }

            if (OCCUPATION_BONUS_TIME <= restTime && restTime <= OCCUPATION_BONUS_TIME + COUNTDOWN_TIME)
            {
                return true;
            }

            return false;
        }
    }

    public void Prepare()
    {
        // LastRequestAt starts at GuildBattle.FIRST_FETCH_TIME, and the first response replaces
        // it.
        LastRequestAt = GuildBattle.FIRST_FETCH_TIME;

        Effects = new GuildBattleEffectsData();
        EnemyGP = new GuildBattleGPData();
        Fever = new GuildBattleFeverData();

        SystemLogs = new List<GuildBattleLogData>();
        ChatLogs = new List<GuildBattleLogData>();

        AllyGP = new GuildBattleGPData();
        UserAbility = new GuildBattleUserAbilityFetchData();
        EnemyBaseLevel = new GuildBattleBaseLevelData();
        AllyBaseLevel = new GuildBattleBaseLevelData();

        Effects.Prepare();

        PrepareGuildAbilities();
    }

    void PrepareGuildAbilities()
    {
        GuildAbilities = new List<GuildBattleGuildAbilityData>();
        for (int i = 0; i < GuildBattle.ABILITY_MAX; ++i)
        {
            var fetchData = new GuildBattleGuildAbilityData(i);
            GuildAbilities.Add(fetchData);
        }
    }

    public void UpdateFromResponse(API.FetchBattlesResponse response)
    {
        // Resyncing only when the drift exceeds one second stops the local countdown from jumping
        // on every fetch. For example, a local 99.4 against a server 100 stays at 99.4.
        if (Mathf.Abs(LocalRestTime - response.BattleRestSeconds) > 1f)
        {
            LocalRestTime = response.BattleRestSeconds;
        }

        LastRequestAt = response.LastRequestAt;
        NecessityBp = response.NecessityBp;
        BattleId = response.BattleId;
        BattleFinishedAt = response.BattleFinishedAt;
        BattleRestSeconds = response.BattleRestSeconds;

        Effects.UpdateFromResponse(response.Effects);
        EnemyGP.UpdateFromResponse(response.EnemyGp);
        Fever.UpdateFromResponse(response.Fever);
        AllyGP.UpdateFromResponse(response.SelfGp);
        UserAbility.UpdateFromResponse(response.UserAbility);
        EnemyBaseLevel.UpdateFromResponse(response.EnemyDefLevel);
        AllyBaseLevel.UpdateFromResponse(response.SelfDefLevel);

        UpdateGuildAbilities(response.GuildAbilities);
        UpdateChatLogs(response.ChatLogs);
        UpdateSystemLogs(response.SystemLogs);
    }

    public void UpdateFromResponse(API.BattleUseAbilityResponse response)
    {
        Effects.UpdateFromResponse(response.AbilityEffect);

        UserAbility.UpdateFromResponse(response.UserAbility);

        UpdateGuildAbilities(response.GuildAbilities);
    }

    public void UpdateGuildAbilities(List<API.FetchBattleGuildAbilitiyResponse> responses)
    {
        // All slots are marked out of time first. The next loop turns back on only as many slots
        // as the response holds, in order, so slot i mirrors response entry i. More than
        // ABILITY_MAX entries would index past the slot list and throw.
        for (int i = 0; i < GuildBattle.ABILITY_MAX; ++i)
        {
            GuildAbilities[i].SetOutOfTime(true);
        }

        for (int i = 0; i < responses.Count; ++i)
        {
            var response = responses[i];
            var data = GuildAbilities[i];

            data.UpdateFromResponse(response);
            data.SetOutOfTime(false);
        }
    }

    public void UpdateChatLogs(List<API.FetchBattleLogResponse> responses)
    {
        // Works on a copy, so ChatLogs is replaced in a single assignment at the end.
        var updated = new List<GuildBattleLogData>(ChatLogs);

        for (var i = 0; i < responses.Count; ++i)
        {
            var fetchData = new GuildBattleLogData();
            fetchData.UpdateFromResponse(responses[i]);
            // Each new entry goes to the front, so the last response entry ends at index 0.
            // LastChatMessageId ends as that entry's id.
            updated.Insert(0, fetchData);
            LastChatMessageId = fetchData.Id;
        }

        // Keeps the first MAX_DISPLAY_COUNT_CHAT_LOG entries, which drops the oldest. For example,
        // 18 held plus 5 new makes 23, trimmed to 20.
        ChatLogs = updated.Take(MAX_DISPLAY_COUNT_CHAT_LOG).ToList();
    }

    void UpdateSystemLogs(List<API.FetchBattleLogResponse> responses)
    {
        var updated = new List<GuildBattleLogData>(SystemLogs);

        for (var i = 0; i < responses.Count; ++i)
        {
            var fetchData = new GuildBattleLogData();
            fetchData.UpdateFromResponse(responses[i]);
            updated.Insert(0, fetchData);
            // Same front insertion and cap as the chat logs, with its own limit and its own
            // last-id field.
            LastSystemMessageId = fetchData.Id;
        }

        SystemLogs = updated.Take(MAX_DISPLAY_COUNT_SYSTEM_LOG).ToList();
    }

    public void UpdateTime(float elapse)
    {
        LocalRestTime -= elapse;

        // Clamped at zero, so the time text never shows a negative count.
        if (LocalRestTime < 0f)
        {
            LocalRestTime = 0;
        }
    }

    public string GetTimeText()
    {
        int restTime = (int)LocalRestTime;

        if (restTime <= COUNTDOWN_TIME)
        {
            return restTime.ToString();
        }

        // Inside the bonus countdown window, the text shows the seconds left until the mark. For
        // example, 905 seconds remaining gives "5".
        if (OCCUPATION_BONUS_TIME <= restTime && restTime <= OCCUPATION_BONUS_TIME + COUNTDOWN_TIME)
        {
            return (restTime - OCCUPATION_BONUS_TIME).ToString();
        }
        else
        {
            // Otherwise the text shows minutes and seconds padded to two digits. For example, 125
            // gives "02:05", and 6000 gives "100:00".
            int minutes = restTime / 60;
            int seconds = restTime % 60;
            return string.Format("{0:D2}:{1:D2}", minutes, seconds);
        }
    }

    public UnityEngine.Color GetTimeFontColor()
    {
        return IsEmphasisTimeBG ? TIME_FONT_COLOR_COUNTDOWN : TIME_FONT_COLOR_NORMAL;
    }

    public int GetActiveAbilityCount()
    {
        // Counts the slots not marked out of time, so the result is never more than the number of
        // slots.
        return GuildAbilities.Count(x => !x.IsOutOfTime);
    }
}
