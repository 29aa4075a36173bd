/*
 * Builds the player's profile from one dictionary. It reads counters, limits, identity strings and
 * int timestamps, plus the nested Configuration, Degree, HelperUnit, LeaderUnit and Wallet
 * objects, each parsed by its own FromHash. Keys run from "a" to "z" and continue with two-letter
 * keys from "aa". Assignment follows property order, not key order. Most keys are required, and
 * Configuration and Wallet are always created.
 */
using System.Collections.Generic;

namespace API {
    public class UserResponse : Response {

        public int BattlePoint { get; private set; }
        public int ChatUnitId { get; private set; }
        public int Coin { get; private set; }
        public ConfigurationResponse Configuration { get; private set; }
        public int ContributionAmount { get; private set; }
        public DegreeResponse Degree { get; private set; }
        public int Exp { get; private set; }
        public int FreeGachaPoint { get; private set; }
        public int GuildJoinableAt { get; private set; }
        public UserUnitResponse HelperUnit { get; private set; }
        public string Id { get; private set; }
        public bool IsCompleteStartDashMission { get; private set; }
        public int LastQuestId { get; private set; }
        public int LastQuestUnlockedAt { get; private set; }
        public int LastUnlockAreaId { get; private set; }
        public int LastUnlockAvailableMinutes { get; private set; }
        public UserUnitResponse LeaderUnit { get; private set; }
        public string Locale { get; private set; }
        public int MainStoryAreaId { get; private set; }
        public int MaxBattlePoint { get; private set; }
        public int MaxFriend { get; private set; }
        public int MaxRegalia { get; private set; }
        public int MaxStamina { get; private set; }
        public int MaxUnit { get; private set; }
        public string Message { get; private set; }
        public string Name { get; private set; }
        public int NameUpdatableAt { get; private set; }
        public int NextExp { get; private set; }
        public string Number { get; private set; }
        public int PartyId { get; private set; }
        public int PeriodPoint { get; private set; }
        public int Rank { get; private set; }
        public int RealmId { get; private set; }
        public int RealmUpdatableAt { get; private set; }
        public int Stamina { get; private set; }
        public int StaminaUpdatedAt { get; private set; }
        public string TimeZone { get; private set; }
        public int TutorialStep { get; private set; }
        public WalletResponse Wallet { get; private set; }

        public override void FromHash(Dictionary<string, object> hash) {
            base.FromHash(hash);
            // The optional keys are ag, ah, al, aj, ak, ai and af, each guarded by ContainsKey. An
            // absent int stays 0, and an absent nested object (Degree, HelperUnit or LeaderUnit)
            // stays null.
            if (hash.ContainsKey("ag")) {
                BattlePoint = (int)hash["ag"];
            }
            ChatUnitId = (int)hash["a"];
            Coin = (int)hash["b"];
            Configuration = new ConfigurationResponse();
            // The value at "c" must be a Dictionary<string, object>. Configuration is assigned
            // before this cast and the nested parse run, so a failure here leaves it holding an
            // unfilled object.
            Configuration.FromHash((Dictionary<string, object>)hash["c"]);
            if (hash.ContainsKey("ah")) {
                ContributionAmount = (int)hash["ah"];
            }
            if (hash.ContainsKey("al")) {
                Degree = new DegreeResponse();
                Degree.FromHash((Dictionary<string, object>)hash["al"]);
            }
            Exp = (int)hash["d"];
            FreeGachaPoint = (int)hash["e"];
            // The two-letter keys ac, ad, ae, ab and am are read unguarded, just like the
            // single-letter keys. A payload lacking any of them throws instead of defaulting.
            GuildJoinableAt = (int)hash["ac"];
            if (hash.ContainsKey("aj")) {
                HelperUnit = new UserUnitResponse();
                HelperUnit.FromHash((Dictionary<string, object>)hash["aj"]);
            }
            Id = (string)hash["f"];
            IsCompleteStartDashMission = (bool)hash["g"];
            LastQuestId = (int)hash["h"];
            LastQuestUnlockedAt = (int)hash["i"];
            LastUnlockAreaId = (int)hash["j"];
            LastUnlockAvailableMinutes = (int)hash["ad"];
            if (hash.ContainsKey("ak")) {
                LeaderUnit = new UserUnitResponse();
                LeaderUnit.FromHash((Dictionary<string, object>)hash["ak"]);
            }
            Locale = (string)hash["k"];
            MainStoryAreaId = (int)hash["l"];
            if (hash.ContainsKey("ai")) {
                MaxBattlePoint = (int)hash["ai"];
            }
            MaxFriend = (int)hash["m"];
            // MaxRegalia at "am" is required, even though the neighbouring keys ag to al are all
            // optional.
            MaxRegalia = (int)hash["am"];
            MaxStamina = (int)hash["n"];
            MaxUnit = (int)hash["o"];
            Message = (string)hash["p"];
            Name = (string)hash["q"];
            NameUpdatableAt = (int)hash["ae"];
            NextExp = (int)hash["r"];
            Number = (string)hash["s"];
            PartyId = (int)hash["t"];
            PeriodPoint = (int)hash["u"];
            Rank = (int)hash["v"];
            RealmId = (int)hash["w"];
            if (hash.ContainsKey("af")) {
                RealmUpdatableAt = (int)hash["af"];
            }
            Stamina = (int)hash["x"];
            StaminaUpdatedAt = (int)hash["y"];
            // Id, Locale, Message, Name, Number and TimeZone use plain string casts. A null in the
            // dictionary passes through as null, and only a non-string object throws.
            TimeZone = (string)hash["z"];
            TutorialStep = (int)hash["aa"];
            Wallet = new WalletResponse();
            Wallet.FromHash((Dictionary<string, object>)hash["ab"]);
        }
    }
}
