/*
 * Defines the battle start exchange: BattleStartRequest sends the base id, battle id and
 * difficulty id to the "battle_start" endpoint, and BattleStartResponse parses the reply into
 * ailments, regulation, stage, drops, enemies, guild abilities, the party, units, updates, waves
 * and a quest session id. Each nested object or list element is built by a fresh child response
 * reading its own dictionary. Only the battle configuration is optional; every other key must be
 * present.
 */
using System.Collections.Generic;

namespace API {
    public class BattleStartRequest: Request {
        // request
        public int BaseId { get; set; }
        public string BattleId { get; set; }
        public int DifficultId { get; set; }

        public override System.Collections.Generic.Dictionary<string, object> ToHash()
        {
            var ret = new System.Collections.Generic.Dictionary<string, object>();
            // Keys "a" to "c" follow property order, and all three are sent even when left at
            // their defaults (0 or null).
            ret.Add("a", BaseId);
            ret.Add("b", BattleId);
            ret.Add("c", DifficultId);
            return ret;
        }

        public BattleStartRequest () {
            Endpoint = "battle_start";
        }
    }
    public class BattleStartResponse: Response {
        // response
        public List<AilmentResponse> Ailments { get; private set; }
        public BattleConfigurationResponse BattleConfiguration { get; private set; }
        public BattleRegulationResponse BattleRegulation { get; private set; }
        public BattleStageResponse BattleStage { get; private set; }
        public List<DropItemResponse> DropItems { get; private set; }
        public List<QuestEnemyResponse> Enemies { get; private set; }
        public List<GuildBattleAbilityInfoResponse> GuildAbilities { get; private set; }
        public PartyResponse Party { get; private set; }
        public string QuestSessionId { get; private set; }
        public List<UserUnitResponse> Units { get; private set; }
        public List<UpdateInfoResponse> Updates { get; private set; }
        public List<WaveResponse> Waves { get; private set; }

        public override void FromHash (Dictionary<string, object> hash)
        {
            base.FromHash (hash);
            // Ailments, DropItems, Enemies, GuildAbilities, Units, Updates and Waves are required
            // lists; each key must hold a List<object> whose elements are dictionaries, and an
            // empty list gives an empty collection.
            Ailments = new List<AilmentResponse>();
            foreach (var item in ((List<object>)hash["a"])) {
                var tmpAilments = new AilmentResponse();
                tmpAilments.FromHash((Dictionary<string, object>)item);
                Ailments.Add(tmpAilments);
            }
            // BattleConfiguration is read from key "l", after the others in the alphabet; without
            // it the property stays null on a new instance.
            if (hash.ContainsKey("l")) {
                BattleConfiguration = new BattleConfigurationResponse();
                BattleConfiguration.FromHash((Dictionary<string, object>)hash["l"]);
            }
            // Regulation and stage are parsed by the response types in this namespace, so a
            // missing "d" inside the regulation leaves its overkill limit at 0.
            BattleRegulation = new BattleRegulationResponse();
            BattleRegulation.FromHash((Dictionary<string, object>)hash["b"]);
            BattleStage = new BattleStageResponse();
            BattleStage.FromHash((Dictionary<string, object>)hash["c"]);
            DropItems = new List<DropItemResponse>();
            foreach (var item in ((List<object>)hash["d"])) {
                var tmpDropItems = new DropItemResponse();
                tmpDropItems.FromHash((Dictionary<string, object>)item);
                DropItems.Add(tmpDropItems);
            }
            Enemies = new List<QuestEnemyResponse>();
            foreach (var item in ((List<object>)hash["e"])) {
                var tmpEnemies = new QuestEnemyResponse();
                tmpEnemies.FromHash((Dictionary<string, object>)item);
                Enemies.Add(tmpEnemies);
            }
            GuildAbilities = new List<GuildBattleAbilityInfoResponse>();
            foreach (var item in ((List<object>)hash["f"])) {
                var tmpGuildAbilities = new GuildBattleAbilityInfoResponse();
                tmpGuildAbilities.FromHash((Dictionary<string, object>)item);
                GuildAbilities.Add(tmpGuildAbilities);
            }
            Party = new PartyResponse();
            Party.FromHash((Dictionary<string, object>)hash["g"]);
            // The session id is a plain string under "h"; the cast yields null if the stored value
            // is null and throws if it is another type.
            QuestSessionId = (string)hash["h"];
            Units = new List<UserUnitResponse>();
            foreach (var item in ((List<object>)hash["i"])) {
                var tmpUnits = new UserUnitResponse();
                tmpUnits.FromHash((Dictionary<string, object>)item);
                Units.Add(tmpUnits);
            }
            // Unlike BattlePartiesResponse and BattleResultResponse, this response treats Updates
            // as required, so a reply without "j" throws KeyNotFoundException.
            Updates = new List<UpdateInfoResponse>();
            foreach (var item in ((List<object>)hash["j"])) {
                var tmpUpdates = new UpdateInfoResponse();
                tmpUpdates.FromHash((Dictionary<string, object>)item);
                Updates.Add(tmpUpdates);
            }
            Waves = new List<WaveResponse>();
            foreach (var item in ((List<object>)hash["k"])) {
                var tmpWaves = new WaveResponse();
                tmpWaves.FromHash((Dictionary<string, object>)item);
                Waves.Add(tmpWaves);
            }
        }
    }
}
