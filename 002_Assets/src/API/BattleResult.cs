/*
 * Defines the battle result exchange. BattleResultRequest collects the outcome of a battle,
 * including the quest session id and two open-ended dictionaries, and ToHash flattens it into
 * single-letter keys for the "battle_result" endpoint. BattleResultResponse reads the reply, in
 * which every field is optional, building nested result objects and lists only for keys that are
 * present. BattleResultBaseInformationResponse is one of those nested objects.
 */
using System.Collections.Generic;

namespace API {
    /// <summary>
    /// All four keys are required here; this object is only parsed when the enclosing result
    /// contains key "b".
    /// </summary>
    public class BattleResultBaseInformationResponse: Response {
        // response
        public int AwakeCount { get; private set; }
        public int BaseLevel { get; private set; }
        public int Level { get; private set; }
        public string UnitName { get; private set; }

        public override void FromHash (Dictionary<string, object> hash)
        {
            base.FromHash (hash);
            AwakeCount = (int)hash["a"];
            BaseLevel = (int)hash["b"];
            Level = (int)hash["c"];
            UnitName = (string)hash["d"];
        }
    }
    public class BattleResultRequest: Request {
        // request
        public int ChainCount { get; set; }
        public bool Cleared { get; set; }
        public int GameType { get; set; }
        public int GuardSuccessCount { get; set; }
        /// <summary>
        /// Hash and ScoreData are open dictionaries for the caller to fill; both start empty from
        /// the constructor rather than null.
        /// </summary>
        public Dictionary<string, object> Hash { get; set; }
        public bool IsCheat { get; set; }
        public int MaxCombo { get; set; }
        public string QuestSessionId { get; set; }
        public Dictionary<string, object> ScoreData { get; set; }

        public override System.Collections.Generic.Dictionary<string, object> ToHash()
        {
            var ret = new System.Collections.Generic.Dictionary<string, object>();
            // Every property is written every time, so an unset value goes out as its default (0,
            // false, or null for QuestSessionId). The wire keys do not follow property order: Hash
            // goes under "g", IsCheat under "h", MaxCombo under "e" and QuestSessionId under "f".
            ret.Add("a", ChainCount);
            ret.Add("b", Cleared);
            ret.Add("c", GameType);
            ret.Add("d", GuardSuccessCount);
            // ret holds the same Hash and ScoreData instances, not copies.
            ret.Add("g", Hash);
            ret.Add("h", IsCheat);
            ret.Add("e", MaxCombo);
            ret.Add("f", QuestSessionId);
            ret.Add("i", ScoreData);
            return ret;
        }

        public BattleResultRequest () {
            Endpoint = "battle_result";
            // Creating both dictionaries here means ToHash sends "g" and "i" as dictionaries
            // unless a caller assigns null.
            Hash = new Dictionary<string, object>();
            ScoreData = new Dictionary<string, object>();
        }
    }
    public class BattleResultResponse: Response {
        // response
        public BattleBaseEffectResultResponse BaseEffect { get; private set; }
        public BattleResultBaseInformationResponse BaseInformation { get; private set; }
        public int Coin { get; private set; }
        public BattleContributionPointResultResponse ContributionPoint { get; private set; }
        public BattleDefenseExpResultResponse DefenseExp { get; private set; }
        public List<DropItemResponse> DropItems { get; private set; }
        public BattleGuildPointResultResponse GuildPoint { get; private set; }
        public List<ItemResponse> Items { get; private set; }
        public List<UserUnitResponse> UpdatedUnits { get; private set; }
        public List<UpdateInfoResponse> Updates { get; private set; }

        public override void FromHash (Dictionary<string, object> hash)
        {
            base.FromHash (hash);
            // Each key is checked before use, so an empty reply parses without error and leaves
            // every field null, or 0 for Coin; callers must test each field before reading it.
            if (hash.ContainsKey("a")) {
                BaseEffect = new BattleBaseEffectResultResponse();
                BaseEffect.FromHash((Dictionary<string, object>)hash["a"]);
            }
            if (hash.ContainsKey("b")) {
                BaseInformation = new BattleResultBaseInformationResponse();
                BaseInformation.FromHash((Dictionary<string, object>)hash["b"]);
            }
            if (hash.ContainsKey("c")) {
                // Coin is a plain int, so a missing "c" and a reward of zero both read as 0.
                Coin = (int)hash["c"];
            }
            if (hash.ContainsKey("d")) {
                ContributionPoint = new BattleContributionPointResultResponse();
                ContributionPoint.FromHash((Dictionary<string, object>)hash["d"]);
            }
            if (hash.ContainsKey("e")) {
                DefenseExp = new BattleDefenseExpResultResponse();
                DefenseExp.FromHash((Dictionary<string, object>)hash["e"]);
            }
            if (hash.ContainsKey("f")) {
                DropItems = new List<DropItemResponse>();
                // When "f" is present each element must be a dictionary; an empty list gives an
                // empty DropItems, which differs from the null left when the key is absent.
                foreach (var item in ((List<object>)hash["f"])) {
                    var tmpDropItems = new DropItemResponse();
                    tmpDropItems.FromHash((Dictionary<string, object>)item);
                    DropItems.Add(tmpDropItems);
                }
            }
            if (hash.ContainsKey("g")) {
                GuildPoint = new BattleGuildPointResultResponse();
                GuildPoint.FromHash((Dictionary<string, object>)hash["g"]);
            }
            if (hash.ContainsKey("h")) {
                Items = new List<ItemResponse>();
                foreach (var item in ((List<object>)hash["h"])) {
                    var tmpItems = new ItemResponse();
                    tmpItems.FromHash((Dictionary<string, object>)item);
                    Items.Add(tmpItems);
                }
            }
            if (hash.ContainsKey("i")) {
                UpdatedUnits = new List<UserUnitResponse>();
                foreach (var item in ((List<object>)hash["i"])) {
                    var tmpUpdatedUnits = new UserUnitResponse();
                    tmpUpdatedUnits.FromHash((Dictionary<string, object>)item);
                    UpdatedUnits.Add(tmpUpdatedUnits);
                }
            }
            if (hash.ContainsKey("j")) {
                Updates = new List<UpdateInfoResponse>();
                foreach (var item in ((List<object>)hash["j"])) {
                    var tmpUpdates = new UpdateInfoResponse();
                    tmpUpdates.FromHash((Dictionary<string, object>)item);
                    Updates.Add(tmpUpdates);
                }
            }
        }
    }
}
