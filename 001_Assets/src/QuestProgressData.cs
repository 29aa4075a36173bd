/*
 * Abstract base for everything a quest battle needs from its start data: session id, players,
 * waves, enemies, drops, fever settings and party construction. Subclasses cover solo, multi and
 * guild-battle play. It also owns the prefs keys and the static entry points that restore, check
 * and delete the saved quest in the QuestData prefs store. CreateFromPrefs reads the saved hash,
 * picks a subclass by its stored game type, and that subclass's hash constructor rebuilds the
 * data. The default save and load hooks do nothing and HasBattleProgressData is false, so only
 * overriding subclasses persist progress.
 */
using System.Collections.Generic;

public abstract class QuestProgressData
{
    /// <summary>
    /// These keys are shared by the subclasses' ToHash and FromHash and by the prefs store, so
    /// changing a value stops existing saves from being read back.
    /// </summary>
    protected static class PrefsKey
    {
        public const string QuestProgressData = "QuestProgressData";
        public const string BattleProgressData = "BattleProgressData";
        public const string GameType = "GameType";
        public const string QuestId = "QuestId";
        public const string PartyId = "PartyId";
        public const string Companion = "Companion";
        public const string QuestStartResponse = "QuestStartResponse";
        public const string RoomParameter = "RoomParameter";
    }
    public System.Action<Dictionary<string, object>> onTutorialNext;
    public abstract string QuestSessionId { get; }
    public abstract int PlayerCount { get; }
    public abstract API.BattleRegulationResponse BattleRegulation { get; }
    public abstract API.StoryResponse Story { get; }
    public abstract List<API.WaveResponse> Waves { get; }
    public abstract List<API.QuestEnemyResponse> Enemies { get; }
    public abstract List<API.DropItemResponse> DropItems { get; }
    public abstract Fever.Mode FeverMode { get; }
    public abstract bool CanContinue { get; }
    public abstract int QuestContinueAmount { get; }
    public abstract bool IsSkipFever { get; }
    public abstract int SecretCode { get; }

    public abstract List<BattlePlayer> BuildBattlePlayerList(Battle battle);
    public abstract BattleParty BuildHeroParty(Battle battle);

    protected QuestProgressData()
    {
        // Defaults to the master client; the multi subclass overwrites this with the room's host
        // flag.
        IsMasterClient = true;
    }

    public Battle.GameType GameType {
        get;
        protected set;
    }

    public int QuestId
    {
        get;
        protected set;
    }

    public int PartyId
    {
        get;
        protected set;
    }

    public Companion Companion
    {
        get;
        protected set;
    }

    public bool IsTutorial
    {
        get;
        set;
    }

    public bool IsMasterClient {
        get;
        protected set;
    }

    public BattleStage Stage
    {
        get;
        protected set;
    }

    public BattleConfiguration Configuration
    {
        get;
        protected set;
    }

    public virtual void ApplyCommonStatusEffect(Battle battle, BattleParty party)
    {
    }

    public virtual void LoadBattleProgress(Battle battle)
    {
    }

    public virtual void SaveBattleProgress(Battle battle)
    {
    }

    public virtual void SaveQuestStartParameter()
    {
    }

    public virtual bool HasBattleProgressData
    {
        get
        {
            return false;
        }
    }

    public static QuestProgressData CreateFromPrefs()
    {
        var hash = Singleton<PrefsUtil>.Instance.QuestData.GetObjectValue(PrefsKey.QuestProgressData) as Dictionary<string, object>;
        if (hash == null)
        {
            return null;
        }

        // Solo is passed as the fallback value, and solo saves depend on it because
        // SoloQuestProgressData.ToHash writes no GameType key.
        Battle.GameType gameType = hash.CastGetValue(PrefsKey.GameType, Battle.GameType.Solo);
        switch (gameType)
        {
            case Battle.GameType.Solo:
            {
                return new SoloQuestProgressData(hash);
            }

            case Battle.GameType.Multi:
            {
                return new MultiQuestProgressData(hash);
            }

            case Battle.GameType.GuildBattle:
            {
                return new GuildBattleProgressData(hash);
            }
        }

        // An unknown game type returns null, the same result as having no saved data.
        return null;
    }

    /// <summary>
    /// Checks only the quest-start entry, not whether battle progress was saved.
    /// </summary>
    public static bool IsExistsProgressData()
    {
        var exists = Singleton<PrefsUtil>.Instance.QuestData.GetObjectValue(PrefsKey.QuestProgressData);
        return (exists != null);
    }

    /// <summary>
    /// Deletes both entries and then saves once, so the removals are written together.
    /// </summary>
    public static void DeletePrefs()
    {
        Singleton<PrefsUtil>.Instance.QuestData.Delete(PrefsKey.QuestProgressData);
        Singleton<PrefsUtil>.Instance.QuestData.Delete(PrefsKey.BattleProgressData);
        Singleton<PrefsUtil>.Instance.QuestData.Save();
    }
}
