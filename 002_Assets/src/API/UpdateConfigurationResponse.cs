/*
 * Reads the saved settings back from a response dictionary, using the same letter keys the request
 * writes. Some keys are required and read directly. Others are optional and read only when
 * present. A missing optional key leaves its property at the default, while a missing required key
 * makes the indexer throw KeyNotFoundException. The setters are private, so FromHash is the only
 * way the properties are filled, and it calls base.FromHash first.
 */
using System.Collections.Generic;

namespace API {
    public class UpdateConfigurationResponse : Response {

        public bool AutoBattle { get; private set; }
        public bool AutoSellZeruArt { get; private set; }
        public bool AutoSkill { get; private set; }
        public bool AutoSpeedUp { get; private set; }
        public bool AutoSphere { get; private set; }
        public int BattleBgmId { get; private set; }
        public bool BattleNotification1 { get; private set; }
        public bool BattleNotification2 { get; private set; }
        public bool BattleNotification3 { get; private set; }
        public int BattleNotificationMinutesAgo { get; private set; }
        public float BattleTimeScale { get; private set; }
        public float BgmVolume { get; private set; }
        public bool EnergySaving { get; private set; }
        public int MypageBgmId { get; private set; }
        public bool PoolNotification { get; private set; }
        public int QuestVoiceId { get; private set; }
        public bool ReduceEffect { get; private set; }
        public bool SkillCutin { get; private set; }
        public float SoundVolume { get; private set; }
        public bool StaminaNotification { get; private set; }
        public float VoiceVolume { get; private set; }

        public override void FromHash(Dictionary<string, object> hash) {
            base.FromHash(hash);
            // The required keys are a, b, c, d, e, f, g, h, i and j. Each cast unboxes, so the
            // stored object must be exactly a boxed bool, int or float as declared. For example, a
            // volume stored as a boxed double throws InvalidCastException.
            AutoBattle = (bool)hash["a"];
            // The optional keys p, k, u, l, m, n, s, r, t, q and o are each guarded by
            // ContainsKey. When one is absent, its property keeps false or 0 instead of failing.
            if (hash.ContainsKey("p")) {
                AutoSellZeruArt = (bool)hash["p"];
            }
            AutoSkill = (bool)hash["b"];
            if (hash.ContainsKey("k")) {
                AutoSpeedUp = (bool)hash["k"];
            }
            AutoSphere = (bool)hash["c"];
            if (hash.ContainsKey("u")) {
                BattleBgmId = (int)hash["u"];
            }
            if (hash.ContainsKey("l")) {
                BattleNotification1 = (bool)hash["l"];
            }
            if (hash.ContainsKey("m")) {
                BattleNotification2 = (bool)hash["m"];
            }
            if (hash.ContainsKey("n")) {
                BattleNotification3 = (bool)hash["n"];
            }
            if (hash.ContainsKey("s")) {
                BattleNotificationMinutesAgo = (int)hash["s"];
            }
            if (hash.ContainsKey("r")) {
                BattleTimeScale = (float)hash["r"];
            }
            BgmVolume = (float)hash["d"];
            EnergySaving = (bool)hash["e"];
            if (hash.ContainsKey("t")) {
                MypageBgmId = (int)hash["t"];
            }
            PoolNotification = (bool)hash["f"];
            if (hash.ContainsKey("q")) {
                QuestVoiceId = (int)hash["q"];
            }
            ReduceEffect = (bool)hash["g"];
            if (hash.ContainsKey("o")) {
                SkillCutin = (bool)hash["o"];
            }
            SoundVolume = (float)hash["h"];
            StaminaNotification = (bool)hash["i"];
            VoiceVolume = (float)hash["j"];
        }
    }
}
