/*
 * Carries a full set of player settings (automation toggles, music and voice ids, notification
 * switches, volumes and battle speed) and flattens them with ToHash into a dictionary keyed by
 * single letters. ToHash writes all twenty-one values every time, so a property the caller never
 * set goes out as its default: false, 0 or 0f.
 */
using System.Collections.Generic;

namespace API {
    public class UpdateConfigurationRequest : Request {

        public UpdateConfigurationRequest() {
            // The endpoint name is fixed here, so every instance of this request targets the same
            // call.
            Endpoint = "update_configuration";
        }

        public bool AutoBattle { get; set; }
        public bool AutoSellZeruArt { get; set; }
        public bool AutoSkill { get; set; }
        public bool AutoSpeedUp { get; set; }
        public bool AutoSphere { get; set; }
        public int BattleBgmId { get; set; }
        public bool BattleNotification1 { get; set; }
        public bool BattleNotification2 { get; set; }
        public bool BattleNotification3 { get; set; }
        public int BattleNotificationMinutesAgo { get; set; }
        public float BattleTimeScale { get; set; }
        public float BgmVolume { get; set; }
        public bool EnergySaving { get; set; }
        public int MypageBgmId { get; set; }
        public bool PoolNotification { get; set; }
        public int QuestVoiceId { get; set; }
        public bool ReduceEffect { get; set; }
        public bool SkillCutin { get; set; }
        public float SoundVolume { get; set; }
        public bool StaminaNotification { get; set; }
        public float VoiceVolume { get; set; }

        public override Dictionary<string, object> ToHash() {
            // Keys are added in property-name order, not letter order. Each letter appears once,
            // because Dictionary.Add throws ArgumentException on a duplicate key.
            // UpdateConfigurationResponse.FromHash reads the same letters back.
            var param = new Dictionary<string, object>();
            param.Add("a", AutoBattle);
            param.Add("p", AutoSellZeruArt);
            param.Add("b", AutoSkill);
            param.Add("k", AutoSpeedUp);
            param.Add("c", AutoSphere);
            param.Add("u", BattleBgmId);
            param.Add("l", BattleNotification1);
            param.Add("m", BattleNotification2);
            param.Add("n", BattleNotification3);
            param.Add("s", BattleNotificationMinutesAgo);
            param.Add("r", BattleTimeScale);
            param.Add("d", BgmVolume);
            param.Add("e", EnergySaving);
            param.Add("t", MypageBgmId);
            param.Add("f", PoolNotification);
            param.Add("q", QuestVoiceId);
            param.Add("g", ReduceEffect);
            param.Add("o", SkillCutin);
            param.Add("h", SoundVolume);
            param.Add("i", StaminaNotification);
            param.Add("j", VoiceVolume);
            return param;
        }
    }
}
