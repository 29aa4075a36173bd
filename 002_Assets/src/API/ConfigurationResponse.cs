/*
 * Reads the user's settings from a payload into read-only properties. Ten keys, "a" to "j", are
 * required and throw KeyNotFoundException if missing. The rest, "k" to "v", are optional and leave
 * their property at false, 0, 0f or null when absent. Keys are read in property order rather than
 * letter order, so the letter for a setting must be looked up at its assignment.
 */
using System.Collections.Generic;

namespace API
{
    public class ConfigurationResponse : Response
    {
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
        /// <summary>
        /// Stays 0f when "r" is absent, and a caller cannot tell that apart from a zero that was
        /// sent.
        /// </summary>
        public float BattleTimeScale { get; private set; }
        public float BgmVolume { get; private set; }
        public bool EnergySaving { get; private set; }
        public string MypageBgmAssetName { get; private set; }
        public int MypageBgmId { get; private set; }
        public bool PoolNotification { get; private set; }
        public int QuestVoiceId { get; private set; }
        public bool ReduceEffect { get; private set; }
        public bool SkillCutin { get; private set; }
        public float SoundVolume { get; private set; }
        public bool StaminaNotification { get; private set; }
        public float VoiceVolume { get; private set; }

        public override void FromHash(Dictionary<string, object> hash)
        {
            base.FromHash(hash);
            this.AutoBattle = (bool)hash["a"];
            // Optional flags such as AutoSellZeruArt stay false when their key is missing, which
            // looks the same as an explicit false.
            if (hash.ContainsKey("p"))
            {
                this.AutoSellZeruArt = (bool)hash["p"];
            }
            this.AutoSkill = (bool)hash["b"];
            if (hash.ContainsKey("k"))
            {
                this.AutoSpeedUp = (bool)hash["k"];
            }
            this.AutoSphere = (bool)hash["c"];
            if (hash.ContainsKey("v"))
            {
                // BattleBgmId stays 0 when "v" is missing, and QuestVoiceId likewise stays 0
                // without "q".
                this.BattleBgmId = (int)hash["v"];
            }
            if (hash.ContainsKey("l"))
            {
                this.BattleNotification1 = (bool)hash["l"];
            }
            if (hash.ContainsKey("m"))
            {
                this.BattleNotification2 = (bool)hash["m"];
            }
            if (hash.ContainsKey("n"))
            {
                this.BattleNotification3 = (bool)hash["n"];
            }
            if (hash.ContainsKey("s"))
            {
                this.BattleNotificationMinutesAgo = (int)hash["s"];
            }
            if (hash.ContainsKey("r"))
            {
                this.BattleTimeScale = (float)hash["r"];
            }
            // Volume values must be boxed as float; a boxed double or int under "d", "h" or "j"
            // makes the unboxing cast throw InvalidCastException.
            this.BgmVolume = (float)hash["d"];
            this.EnergySaving = (bool)hash["e"];
            // MypageBgmAssetName stays null without "t", while MypageBgmId stays 0 without "u".
            // The two are read independently, so either one may be present alone.
            if (hash.ContainsKey("t"))
            {
                this.MypageBgmAssetName = (string)hash["t"];
            }
            if (hash.ContainsKey("u"))
            {
                this.MypageBgmId = (int)hash["u"];
            }
            this.PoolNotification = (bool)hash["f"];
            if (hash.ContainsKey("q"))
            {
                this.QuestVoiceId = (int)hash["q"];
            }
            this.ReduceEffect = (bool)hash["g"];
            if (hash.ContainsKey("o"))
            {
                this.SkillCutin = (bool)hash["o"];
            }
            this.SoundVolume = (float)hash["h"];
            this.StaminaNotification = (bool)hash["i"];
            this.VoiceVolume = (float)hash["j"];
        }
    }
}
