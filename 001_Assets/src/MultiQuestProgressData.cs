/*
 * Holds the progress of a multiplayer quest: the quest start response plus the room parameter.
 * Most abstract properties read straight from the response, while the continue and fever-skip
 * settings come from the stage master found through the quest id. An instance is built either from
 * a fresh start request and response, or from a saved hash through the base hash constructor,
 * which calls FromHash. Both routes end in Initialize, which builds Stage and Configuration from
 * the response. Saving and loading prefs only happens on the master client. BuildHeroParty splits
 * the party capacity evenly among players and marks the first unit of each player's slice as a
 * leader.
 */
using System;
using System.Collections.Generic;

public class MultiQuestProgressData : SavedQuestProgressData<API.MultiQuestStartResponse>
{
    public MultiQuestProgressData(API.MultiQuestStartRequest request, API.MultiQuestStartResponse response, RoomParameter roomParameter)
        : base()
    {
        GameType = Battle.GameType.Multi;
        QuestId = request.QuestId;
        Response = response;
        RoomParameter = roomParameter;
        // The base constructor defaults this to true; here it takes the room's host flag, and that
        // flag decides whether the save and load overrides below do anything.
        IsMasterClient = roomParameter.IsHost;

        // Must come after Response is assigned, because Initialize and the FeverMode it reads both
        // dereference Response.
        Initialize();
    }

    /// <summary>
    /// The base constructor calls FromHash, so every property is already restored before this empty
    /// body runs.
    /// </summary>
    public MultiQuestProgressData(Dictionary<string, object> hash)
        : base(hash)
    {
    }

    public API.MultiQuestStartResponse Response
    {
        get;
        private set;
    }

    public RoomParameter RoomParameter
    {
        get;
        private set;
    }

    void Initialize()
    {
        // FeverMode is read from Response here, so the stage's fever-mode background suffix
        // follows the server's fever mode.
        Stage = new BattleStage(Response.BattleStage, QuestId, FeverMode);
        Configuration = new BattleConfiguration(Response.BattleConfiguration);
    }

    /// <summary>
    /// IsMasterClient is not stored in the hash, so a restored instance keeps the base default of
    /// true. The room parameter is read with "as", so a non-dictionary value reaches RoomParameter
    /// as null, while a missing key throws.
    /// </summary>
    protected override void FromHash(Dictionary<string, object> hash)
    {
        GameType = Battle.GameType.Multi;
        QuestId = (int)hash[PrefsKey.QuestId];
        RoomParameter = new RoomParameter(hash[PrefsKey.RoomParameter] as Dictionary<string, object>);
        if (hash.ContainsKey(PrefsKey.QuestStartResponse))
        {
            Response = new API.MultiQuestStartResponse();
            Response.FromHash((Dictionary<string, object>)hash[PrefsKey.QuestStartResponse]);
        }
        // Pushes the saved ailments into the user service before Initialize rebuilds the stage and
        // configuration.
        SingletonMonoBehaviour<UserService>.Instance.UpdateAilments(Response.Ailments);
        Initialize();
    }

    /// <summary>
    /// GameType is written so that CreateFromPrefs can choose this subclass when it restores the
    /// save; IsMasterClient is not written.
    /// </summary>
    protected override Dictionary<string, object> ToHash()
    {
        var hash = new Dictionary<string, object>();
        hash[PrefsKey.GameType] = (int)GameType;
        hash[PrefsKey.QuestId] = QuestId;
        hash[PrefsKey.RoomParameter] = RoomParameter.ToHash();
        hash[PrefsKey.QuestStartResponse] = Response.Hash;
        return hash;
    }

    /// <summary>
    /// Non-host clients write no quest-start prefs at all; the same host guard is used for battle
    /// progress load and save below.
    /// </summary>
    public override void SaveQuestStartParameter()
    {
        if (!IsMasterClient)
        {
            return;
        }
        base.SaveQuestStartParameter();
    }

    public override void LoadBattleProgress(Battle battle)
    {
        if (!IsMasterClient)
        {
            return;
        }
        base.LoadBattleProgress(battle);
    }

    public override void SaveBattleProgress(Battle battle)
    {
        if (!IsMasterClient)
        {
            return;
        }
        base.SaveBattleProgress(battle);
    }

    public override string QuestSessionId
    {
        get
        {
            return Response.QuestSessionId;
        }
    }

    public override int PlayerCount
    {
        get
        {
            return Response.MultiUsers.Count;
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

    /// <summary>
    /// This getter and the two below it look up the quest and then its stage on every access, and
    /// both indexers throw if either id is unknown.
    /// </summary>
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
            return Response.SecretCode;
        }
    }

    /// <summary>
    /// Players are created in response order with index i, then sorted ascending by playerIndex,
    /// whatever value the constructor assigns.
    /// </summary>
    public override List<BattlePlayer> BuildBattlePlayerList(Battle battle)
    {
        var list = new List<BattlePlayer>(PlayerCount);
        for (int i = 0; i < Response.MultiUsers.Count; i++)
        {
            var user = Response.MultiUsers[i];
            list.Add(new BattlePlayer(battle, i, user));
        }

        list.Sort((a, b) => { return a.playerIndex - b.playerIndex; });
        return list;
    }

    public override BattleParty BuildHeroParty(Battle battle)
    {
        var party = new BattleParty();
        var res = Response;

        // Integer division splits the party capacity among players and needs at least one player.
        // For example, a capacity of 6 with 3 players gives each player 2 slots. Units beyond a
        // player's slice are left out, and missing ones become dummies.
        int partyCount = Party.MEMBERS_MAX / PlayerCount;
        foreach (var multiUser in res.MultiUsers)
        {
            for (int i = 0; i < partyCount; i++)
            {
                var unit = i >= multiUser.Units.Count ? BattleUnit.Dummy : BattleHeroUnit.Create(multiUser.Units[i]);
                party.Add(unit);
            }
        }

        // Each player's slice starts at i * partyCount; with 2 slots per player these are indices
        // 0, 2 and 4. Index 0 becomes the leader and the others become other leaders.
        for (int i = 0; i < res.MultiUsers.Count; i++)
        {
            int index = i * partyCount;
            if (index == 0)
            {
                party.SetLeader(party.Units[index]);
            }
            else
            {
                party.SetOtherLeader(party.Units[index]);
            }
        }

        return party;
    }
}
