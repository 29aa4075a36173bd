/*
 * Builds the client-side model of a stage from a server response: per-difficulty states, an
 * overall Status derived from them, an optional play condition, NPCs, score data and daily host
 * clears. Multiplayer queries combine Master.MultiCondition with clear state, the area's weekday
 * rules and a daily host limit. That limit is tracked through DailyHostClearCount and
 * DailyHostClearedAt, compared by server date. SetState is the one path that writes StatusMap, and
 * every call recomputes Status.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using API;

public class Stage
{
    public enum MultiCondition
    {
        Disable             = 0,
        Enable              = 1,
        ClearAnyDifficulty  = 2,
        ClearAndLimited     = 3
    }

    /// <summary>
    /// Declaration order is significant because UpdateStatus ranks states with the &gt; operator,
    /// from Untouch up to Complete.
    /// </summary>
    public enum State
    {
        Untouch,    // 挑戦していない
        Challenge,  // もう少しかな
        Clear,      // クリアした
        Complete,   // 達人
    }

    public enum Difficulty
    {
        /// <summary>
        /// Values start at 1; the server sends them as string keys such as "1", which the
        /// constructor parses.
        /// </summary>
        Standard = 1,
        Expert,
        Ultimate,
        Lunatic,
    }

    public enum ChoiceOfLizaOrGajeruState {
        None,
        Liza,
        Gajeru,
    }

    public static readonly int CHOICE_OF_LIZA_OR_GAJERU_ID = 15;

    public Stage(UserStageResponse response)
    {
        this.Id = response.Id;
        this.Status = (State)response.Status;
        // The map must exist before the loop because SetState writes to it, and each call
        // overwrites the Status assigned just above.
        this.StatusMap = new Dictionary<Difficulty, State>(response.StatusMap.Count);

        foreach (var kvp in response.StatusMap) {
            // int.Parse throws on a key that is not numeric.
            var difficulty = (Stage.Difficulty)int.Parse(kvp.Key);
            var newStatus = (State)(int)kvp.Value;

            this.SetState(difficulty, newStatus);
        }

        this.Master = response.Master;

        if (Master.PlayStageCondition != null) {
            this.PlayStageCondition = new PlayStageCondition(Master.PlayStageCondition);
        }

        if (response.NpcList != null) {
            this.NpcList = new List<NonPlayerCharacter>();
            foreach (var npc in response.NpcList) {
                var model = new NonPlayerCharacter(npc);
                this.NpcList.Add(model);
            }
        }

        this.BestScoreRank = response.BestScoreRank;
        this.BestScore = response.BestScore;
        if (response.AchievedScoreBonusIds != null) {
            this.AchievedScoreBonusIds = new HashSet<int>(response.AchievedScoreBonusIds.Select((bonusId) => (int)bonusId));
        }

        this.DailyHostClearCount = response.DailyHostClearCount;
        // A zero timestamp leaves DailyHostClearedAt at DateTime.MinValue, so
        // IsMultiHostClearedToday is false.
        if (response.DailyHostClearedAt > 0) {
            this.DailyHostClearedAt = TimeTools.TimeAt(response.DailyHostClearedAt);
        }
    }

    /// <summary>
    /// Maps rank letters to sprite names; GetScoreRankSpriteName returns null for any other rank.
    /// </summary>
    static Dictionary<string, string> SCORE_RANK_SPRITE_MAP = new Dictionary<string, string> {
        {"S", "ScoreS"},
        {"A", "ScoreA"},
        {"B", "ScoreB"},
        {"C", "ScoreC"},
        {"D", "ScoreD"}
    };

    /// <summary>
    /// ステージID。
    /// </summary>
    public int Id                  { get; private set; }

    /// <summary>
    /// ステージのステータス。難易度ごとのステータスから算出されます。
    /// </summary>
    public State Status            { get; private set; }

    /// <summary>
    /// 難易度ごとのステータス。
    /// </summary>
    public Dictionary<Stage.Difficulty, Stage.State> StatusMap { get; private set; }

    /// <summary>
    /// ステージマスターデータ。
    /// </summary>
    public StageMasterDataResponse Master         { get; private set; }

    public PlayStageCondition PlayStageCondition { get; private set; }

    // ステージに出現するNPC。常に存在するわけではない。
    public List<NonPlayerCharacter> NpcList { get; private set; }

    public string BestScoreRank { get; private set; }

    public int BestScore { get; private set; }

    public HashSet<int> AchievedScoreBonusIds { get; private set; }

    public List<RankingResponse> ScoreRankings { get; set; }

    public List<ScoreAchievementBonusResponse> ScoreBonuses  { get; set; }

    public DateTime DailyHostClearedAt { get; private set; }
    public int DailyHostClearCount { get; private set; }

    public Area Area
    {
        // The area is looked up in UserService's AreaMap on every access, not stored.
        get { return SingletonMonoBehaviour<UserService>.Instance.AreaMap[this.Master.AreaId]; }
    }

    public bool HasPlayCondition
    {
        get { return this.PlayStageCondition != null; }
    }

    public bool HasNpc
    {
        get { return this.NpcList != null; }
    }

    public string AttentionMessage
    {
        get { return !this.HasPlayCondition ? string.Empty : this.PlayStageCondition.Description; }
    }

    public bool IsMultiSelectable {
        get {
            // Disable and any value not listed fall to the default case and return false.
            switch ((MultiCondition)Master.MultiCondition) {
                case MultiCondition.Enable:
                    return true;
                case MultiCondition.ClearAnyDifficulty:
                    return IsCleardAnyDifficulty;
                case MultiCondition.ClearAndLimited:
                    return IsClearAndEnableWeekQuest;
                default:
                    return false;
            }
        }
    }

    public string NameWithDifficulty(int difficultTypeId) {
        var difficulty = (Difficulty)difficultTypeId;
        var difficultyText = DifficultyText(difficulty);

        // Difficulty id 2 yields "Name (エキスパート)"; an unknown id yields an empty difficulty inside
        // the parentheses.
        return string.Format("{0} ({1})", Master.Name, difficultyText);
    }

    public void SetState(Difficulty difficulty, State state) {
        if (this.StatusMap.ContainsKey(difficulty)) {
            StatusMap[difficulty] = state;
        } else {
            StatusMap.Add(difficulty, state);
        }

        this.UpdateStatus();
    }

    public void SetLimitedStatus() {
        // Only stages with the ClearAndLimited condition track host clears.
        if(IsClearAndLimitedConditionQuest == false) { return; }
        // A count from an earlier server day is reset first, so 3 clears yesterday become 1 after
        // today's clear.
        if(IsMultiHostClearedToday == false) {
            DailyHostClearCount = 0;
        }
        DailyHostClearedAt = TimeTools.NowServerTime;
        DailyHostClearCount += 1;
    }

    public bool IsUntouchQuest(Difficulty difficulty) {
        return CheckState(difficulty, State.Untouch);
    }

    public bool IsClearedQuest(Difficulty difficulty) {
        return CheckState(difficulty, State.Clear);
    }
    
    public bool IsClearAndLimitedConditionQuest {
        get {
            return Master.MultiCondition == (int)MultiCondition.ClearAndLimited;
        }
    }
    
    public int MultiHostRestCount {
        get {
            if (IsClearAndLimitedConditionQuest == false) { return 0; }
            if (IsMultiHostClearedToday) {
                // With a limit of 5 and 2 clears today this returns 3; with no clear today it
                // returns the full 5.
                return Master.DailyHostLimit - DailyHostClearCount;
            }
            return Master.DailyHostLimit;
        }
    }

    public string DifficultyText(Difficulty difficulty) {
        switch (difficulty) {
            case Difficulty.Standard:
                return "スタンダード";
            case Difficulty.Expert:
                return "エキスパート";
            case Difficulty.Ultimate:
                return "アルティメット";
            case Difficulty.Lunatic:
                return "ルナティック";
            default:
                return string.Empty;
        }
    }

    public static string DifficultySprite(Difficulty difficulty) {
        switch (difficulty) {
            case Difficulty.Standard:
                return "StandardLabel";
            case Difficulty.Expert:
                return "ExpertLabel";
            case Difficulty.Ultimate:
                return "UltimateLabel";
            case Difficulty.Lunatic:
                return "LunaticLabel";
            default:
                return string.Empty;
        }
    }

    public bool IsCleardAnyDifficulty {
        get {
            // Only entries equal to Clear count; an entry holding Complete does not.
            return StatusMap.Any(_ => _.Value == Stage.State.Clear);
        }
    }

    public bool IsClearAndEnableWeekQuest {
        get {
            if (IsCleardAnyDifficulty == false) { return false; }
            // A week quest also needs the area's condition to allow the current server weekday;
            // other areas only need a clear.
            return !Area.IsWeekQuest || Area.PlayAreaCondition.EnableByDayOfWeek(TimeTools.NowServerTime);
        }
    }

    public bool CanCreateMultiRoom {
        get {
            if (IsClearAndLimitedConditionQuest) {
                // A room can be created if there has been no host clear today, or if today's count
                // is still below the limit.
                return (IsMultiHostClearedToday == false || DailyHostClearCount < Master.DailyHostLimit);
            }
            return true;
        }
    }

    bool CheckState(Difficulty difficulty, State state)
    {
        // A difficulty missing from the map never matches any state, including Untouch.
        if (!StatusMap.ContainsKey(difficulty)) {
            return false;
        }

        var currentStatus = StatusMap[difficulty];
        return currentStatus == state;
    }

    private void UpdateStatus()
    {
        // Status is the highest state in the map, raised to Complete when every entry is Clear.
        State candidateMaxStatus = State.Untouch;

        var clearden = 0;
        foreach (var status in StatusMap.Values) {
            if (status > candidateMaxStatus) candidateMaxStatus = status;

            if (status == State.Clear) clearden++;
        }

        // {Standard: Clear, Expert: Challenge} gives 1 < 2 and stays Clear; both Clear gives 2 >=
        // 2 and becomes Complete. An empty map gives 0 >= 0, so Complete.
        if (clearden >= StatusMap.Count) {
            candidateMaxStatus = State.Complete;
        }

        this.Status = candidateMaxStatus;
    }

    public bool HasScoreRanking {
        get { return this.Master.ScoreBonuses.IsPresent(); }
    }

    public static string GetScoreRankSpriteName(string scoreRank) {
        if (scoreRank != null && SCORE_RANK_SPRITE_MAP.ContainsKey(scoreRank)) {
            return SCORE_RANK_SPRITE_MAP[scoreRank];
        }
        return null;
    }
    bool IsMultiHostClearedToday {
        get {
            // Only the date parts are compared, so any clear earlier on the same server date
            // counts as today.
            return DailyHostClearedAt.Date == TimeTools.NowServerTime.Date;
        }
    }

    public int QuestContinueAmount {
        get {
            // A master value of 0 means the stage uses the wallet's default retry cost.
            if (Master.QuestContinueAmount == 0) {
                return Wallet.QUEST_RETRY_CONSUMPTION;
            } else {
                return Master.QuestContinueAmount;
            }
        }
    }
}
