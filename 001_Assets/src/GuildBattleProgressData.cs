/*
 * Keeps a guild battle's saved progress so the battle can be rebuilt later. An instance is built
 * either from the start request and server response or from a saved hash, and both paths end in
 * Initialize, which builds the stage and configuration from the response. ToHash writes the keys
 * that FromHash reads back. The overridden properties give the shared battle setup values taken
 * from the response, or fixed values where the response is not used.
 */
using System.Collections.Generic;
using System.Linq;
using API;

public class GuildBattleProgressData : SavedQuestProgressData<BattleStartResponse>
{
    /// <summary>
    /// ToHash and FromHash share these key names, so renaming one stops earlier saved data from
    /// being read back.
    /// </summary>
    private static class HashKey
    {
        public const string GameType = "GameType";
        public const string BaseId = "BaseId";
        public const string DifficultId = "DifficultId";
        public const string BattleStartResponse = "BattleStartResponse";
    }

    public GuildBattleProgressData(BattleStartRequest request, BattleStartResponse response) : base()
    {
        GameType = Battle.GameType.GuildBattle;
        BaseId = request.BaseId;
        DifficultId = request.DifficultId;
        Response = response;

        Initialize();
    }

    /// <summary>
    /// Expects a hash in the form written by ToHash.
    /// </summary>
    public GuildBattleProgressData(Dictionary<string, object> hash) : base()
    {
        FromHash(hash);
    }

    public int BaseId { get; private set; }

    public int DifficultId { get; private set; }

    public BattleStartResponse Response { get; private set; }

    void Initialize()
    {
        Stage = new BattleStage(Response.BattleStage);
        Configuration = new BattleConfiguration(Response.BattleConfiguration);
    }

    protected override void FromHash(Dictionary<string, object> hash)
    {
        // GameType is always set to GuildBattle here, and the stored GameType entry is never read.
        GameType = Battle.GameType.GuildBattle;
        BaseId = (int) hash[HashKey.BaseId];
        DifficultId = (int) hash[HashKey.DifficultId];

        if (hash.ContainsKey(HashKey.BattleStartResponse))
        {
            Response = new BattleStartResponse();
            Response.FromHash((Dictionary<string, object>) hash[HashKey.BattleStartResponse]);
        }

        // Before Initialize runs, the restored units, party and ailments are pushed into
        // UserService so the shared user state matches the resumed battle.
        SingletonMonoBehaviour<UserService>.Instance.UpdateUnitsFromResponses(Response.Units);
        SingletonMonoBehaviour<UserService>.Instance.UpdateGuildBattleParty(Response.Party);
        SingletonMonoBehaviour<UserService>.Instance.UpdateAilments(Response.Ailments);

        Initialize();
    }

    protected override Dictionary<string, object> ToHash()
    {
        var hash = new Dictionary<string, object>();
        hash[HashKey.GameType] = (int)this.GameType;
        hash[HashKey.BaseId] = this.BaseId;
        hash[HashKey.DifficultId] = this.DifficultId;
        // The response is stored as its own nested hash, which BattleStartResponse.FromHash
        // rebuilds on load.
        hash[HashKey.BattleStartResponse] = (Dictionary<string, object>) Response.Hash;
        return hash;
    }

    public override void SaveQuestStartParameter() { base.SaveQuestStartParameter(); }
    public override void LoadBattleProgress(Battle battle) { base.LoadBattleProgress(battle); }
    public override void SaveBattleProgress(Battle battle) { base.SaveBattleProgress(battle); }

    #region Implement SavedQuestProgressData<BattleStartResponse>

    public override string QuestSessionId { get { return Response.QuestSessionId; } }
    /// <summary>
    /// A guild battle has one player, and this count also sizes the list in BuildBattlePlayerList.
    /// </summary>
    public override int PlayerCount { get { return 1; } }
    public override BattleRegulationResponse BattleRegulation { get { return Response.BattleRegulation; } }
    public override StoryResponse Story { get { return null; } }
    public override List<WaveResponse> Waves { get { return Response.Waves; } }
    public override List<QuestEnemyResponse> Enemies { get { return Response.Enemies; } }
    public override List<DropItemResponse> DropItems { get { return Response.DropItems; } }
    public override Fever.Mode FeverMode { get { return Fever.Mode.None; } }
    public override bool CanContinue { get { return true; } }
    /// <summary>
    /// Stage is built in Initialize, so this depends on Initialize having run.
    /// </summary>
    public override int QuestContinueAmount { get { return Stage.UserStage.QuestContinueAmount; } }
    public override bool IsSkipFever { get { return true; } }
    public override int SecretCode { get { return 0; } }

    public override List<BattlePlayer> BuildBattlePlayerList(Battle battle)
    {
        var battlePlayer = new BattlePlayer(battle);
        var playerList = new List<BattlePlayer>(PlayerCount);
        playerList.Add(battlePlayer);
        return playerList;
    }

    public override BattleParty BuildHeroParty(Battle battle)
    {
        var battleParty = new BattleParty();
        var restParty = Response;
        // ToDictionary throws if two unit responses share an Id.
        var restPartyUnits = restParty.Units.ToDictionary(
            unitResponse => unitResponse.Id,
            unitResponse => (BattleUnit) BattleHeroUnit.Create(unitResponse)
        );

        // The leader goes in first so that SetLeader below picks it. A member id with no unit gets
        // BattleUnit.Dummy, which keeps the slot positions; for example, members [a, x] with only
        // a known give [leader, a, Dummy].
        battleParty.Add(restPartyUnits[restParty.Party.LeaderId]);
        foreach (string memberId in restParty.Party.MemberIds)
        {
            if (restPartyUnits.ContainsKey(memberId))
            {
                battleParty.Add(restPartyUnits[memberId]);
            }
            else
            {
                battleParty.Add(BattleUnit.Dummy);
            }
        }
        battleParty.SetLeader(battleParty.Units.First());
        // The last slot becomes the companion, even when it holds a Dummy.
        battleParty.SetCompanion(battleParty.Units.Last());

        return battleParty;
    }


    public override void ApplyCommonStatusEffect(Battle battle, BattleParty party)
    {
        ApplyGuildBattleAbilityStatusEffect(battle, party);
    }

    void ApplyGuildBattleAbilityStatusEffect(Battle battle, BattleParty party)
    {
        // Each guild ability in the response is added as a passive effect to the assigned units
        // that match its target type and parameters. A unit matched by several abilities receives
        // each of them.
        foreach (var guildAbility in this.Response.GuildAbilities)
        {
            var guildAbilityData = new BattleGuildAbility(guildAbility);
            var targetUnits = BattleUnitUtil.SelectTargetUnitsForCommonEffect(
                party.AssignedUnits, guildAbilityData.TargetType, guildAbilityData.ParamMap);

            foreach (var unit in targetUnits)
            {
                unit.PassiveStatusEffect.AddGuildBattleAbilityEffect(guildAbilityData);
            }
        }
    }
    #endregion
}
