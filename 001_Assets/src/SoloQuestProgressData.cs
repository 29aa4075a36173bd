/*
 * Holds the progress of a solo quest: the quest start response, the party id and the optional
 * companion. It has its own prefs persistence, with the same steps as SavedQuestProgressData but
 * written directly on QuestProgressData. An instance is built from a start request and response or
 * from a saved hash, and both routes end in Initialize, which builds Stage and Configuration.
 * Response-backed properties read straight through, while the continue and fever-skip settings
 * come from the stage master through the quest id. There is always exactly one player, and the
 * hero party is the user's primary party followed by a companion or dummy slot.
 */
using System.Collections.Generic;
using System.Linq;
using Photon;

public class SoloQuestProgressData : QuestProgressData
{
    /// <summary>
    /// GameType is set here because ToHash does not store it, and the buffer must exist before
    /// FromHash runs.
    /// </summary>
    public SoloQuestProgressData(Dictionary<string, object> hash)
    {
        GameType = Battle.GameType.Solo;
        BattleProgressData = new CustomTypeBuffer();
        FromHash(hash);
    }

    public SoloQuestProgressData(API.QuestStartRequest request, API.QuestStartResponse response)
    {
        GameType = Battle.GameType.Solo;
        QuestId = request.QuestId;
        PartyId = request.PartyId;
        // Only the first companion id in the request is used.
        Companion = global::Companion.Find((string)request.CompanionIds.FirstOrDefault());
        Response = response;
        BattleProgressData = new CustomTypeBuffer();

        // Must come after Response is set, because Initialize reads FeverMode from it.
        Initialize();
    }

    public API.QuestStartResponse Response
    {
        get;
        private set;
    }

    public CustomTypeBuffer BattleProgressData
    {
        get;
        set;
    }

    void Initialize()
    {
        Stage = new BattleStage(Response.BattleStage, QuestId, FeverMode);
        Configuration = new BattleConfiguration(Response.BattleConfiguration);
    }

    /// <summary>
    /// Loads the saved bytes into the buffer, then the battle reads its state from them; with no
    /// saved bytes nothing changes.
    /// </summary>
    public override void LoadBattleProgress(Battle battle)
    {
        var serializedProgress = Singleton<PrefsUtil>.Instance.QuestData.GetObjectValue(PrefsKey.BattleProgressData) as byte[];
        if (serializedProgress == null)
        {
            return;
        }

        BattleProgressData.Copy(serializedProgress);
        battle.DeserializePrefs(BattleProgressData);
    }

    public override void SaveBattleProgress(Battle battle)
    {
        // Clears the buffer before serializing so no bytes from an earlier save remain.
        BattleProgressData.Reset();
        battle.SerializePrefs(BattleProgressData);
        var serializedProgress = BattleProgressData.ToArray();
        Singleton<PrefsUtil>.Instance.QuestData.Set(PrefsKey.BattleProgressData, serializedProgress);
        Singleton<PrefsUtil>.Instance.QuestData.Save();
    }

    /// <summary>
    /// Removing the battle-progress key as well means that a new quest start discards earlier
    /// battle progress.
    /// </summary>
    public override void SaveQuestStartParameter()
    {
        var prefs = Singleton<PrefsUtil>.Instance.QuestData;
        prefs.Delete(PrefsKey.QuestProgressData);
        prefs.Delete(PrefsKey.BattleProgressData);

        prefs.Set(PrefsKey.QuestProgressData, ToHash());
        prefs.Save();
    }

    public override bool HasBattleProgressData
    {
        get
        {
            // True only once this instance's buffer holds data from a save or load.
            return this.BattleProgressData.Length > 0;
        }
    }

    /// <summary>
    /// Restores the ids and the companion, writes the saved party id back to the user's player, and
    /// applies the saved ailments, all before Initialize. The companion entry is read with "as", so
    /// a stored null reaches Companion.FromHash as null.
    /// </summary>
    protected void FromHash(Dictionary<string, object> hash)
    {
        QuestId = (int)hash[PrefsKey.QuestId];
        PartyId = (int)hash[PrefsKey.PartyId];
        Companion = global::Companion.FromHash(hash[PrefsKey.Companion] as Dictionary<string, object>);
        if (hash.ContainsKey(PrefsKey.QuestStartResponse))
        {
            Response = new API.QuestStartResponse();
            Response.FromHash((Dictionary<string, object>)hash[PrefsKey.QuestStartResponse]);
        }
        var userService = SingletonMonoBehaviour<UserService>.Instance;
        userService.Player.PartyId = PartyId;
        userService.UpdateAilments(Response.Ailments);
        Initialize();
    }

    /// <summary>
    /// The companion key is always written, holding null when there is no companion, so the
    /// FromHash indexer always finds it.
    /// </summary>
    protected Dictionary<string, object> ToHash()
    {
        var hash = new Dictionary<string, object>();
        hash[PrefsKey.QuestId] = QuestId;
        hash[PrefsKey.PartyId] = PartyId;
        if (Companion != null)
        {
            hash[PrefsKey.Companion] = Companion.ToHash();
        }
        else
        {
            hash[PrefsKey.Companion] = null;
        }
        hash[PrefsKey.QuestStartResponse] = Response.Hash;
        return hash;
    }

    public override string QuestSessionId
    {
        get
        {
            return Response.QuestSessionId;
        }
    }

    /// <summary>
    /// Fixed at one player; BuildBattlePlayerList sizes its list from this value.
    /// </summary>
    public override int PlayerCount
    {
        get
        {
            return 1;
        }
    }

    public override API.BattleRegulationResponse BattleRegulation
    {
        get
        {
            return Response.BattleRegulation;
        }
    }

    public override API.StoryResponse Story
    {
        get
        {
            return Response.Story;
        }
    }

    public override List<API.WaveResponse> Waves
    {
        get
        {
            return Response.Waves;
        }
    }

    public override List<API.QuestEnemyResponse> Enemies
    {
        get
        {
            return Response.Enemies;
        }
    }

    public override List<API.DropItemResponse> DropItems
    {
        get
        {
            return Response.DropItems;
        }
    }

    public override Fever.Mode FeverMode
    {
        get
        {
            return (Fever.Mode)Response.FeverMode;
        }
    }

    public override bool CanContinue {
        get
        {
            var questMap = SingletonMonoBehaviour<UserService>.Instance.QuestMap;
            var quest = questMap[QuestId];
            var stageMap = SingletonMonoBehaviour<UserService>.Instance.StageMap;
            var stage = stageMap[quest.StageId];
            return stage.Master.CanContinue;
        }
    }

    public override int QuestContinueAmount {
        get
        {
            var questMap = SingletonMonoBehaviour<UserService>.Instance.QuestMap;
            var quest = questMap[QuestId];
            var stageMap = SingletonMonoBehaviour<UserService>.Instance.StageMap;
            var stage = stageMap[quest.StageId];
            return stage.QuestContinueAmount;
        }
    }

    public override bool IsSkipFever {
        get
        {
            var questMap = SingletonMonoBehaviour<UserService>.Instance.QuestMap;
            var quest = questMap[QuestId];
            var stageMap = SingletonMonoBehaviour<UserService>.Instance.StageMap;
            var stage = stageMap[quest.StageId];
            return stage.Master.IsSkipFever;
        }
    }

    public override int SecretCode
    {
        get
        {
            // Solo quests report a secret code of 0.
            return 0;
        }
    }

    public override List<BattlePlayer> BuildBattlePlayerList(Battle battle)
    {
        // The single player is built from the battle alone, without a player index or user data.
        var player = new BattlePlayer(battle);
        var list = new List<BattlePlayer>(PlayerCount);
        list.Add(player);
        return list;
    }

    /// <summary>
    /// Copies the primary party slot by slot and keeps dummies in their positions, then appends a
    /// companion or a dummy. The result therefore always has one more entry than the primary party;
    /// for example, 5 primary slots give 6 entries.
    /// </summary>
    public override BattleParty BuildHeroParty(Battle battle)
    {
        var party = new BattleParty();
        foreach (var unit in SingletonMonoBehaviour<UserService>.Instance.PrimaryParty.Units)
        {
            if (unit.IsDummy)
            {
                party.Add(BattleUnit.Dummy);
            }
            else
            {
                party.Add(new BattleHeroUnit(unit));
            }
        }

        // The leader is the first primary slot, whatever it holds, and it is set before the
        // companion is appended.
        party.SetLeader(party.Units[0]);
        if (Companion != null)
        {
            var companion = new BattleHeroUnit(Companion.HelperUnit);
            party.Add(companion);
            party.SetCompanion(companion);
        }
        else
        {
            party.Add(BattleUnit.Dummy);
        }

        return party;
    }
}
