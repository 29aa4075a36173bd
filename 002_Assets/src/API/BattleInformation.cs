/*
 * Parses the battle information payload and defines its request. BattleInformationsResponse is the
 * root: it builds two guild responses (enemy and own), an optional update list and the user info.
 * Each guild response builds three base responses, each base builds one effect, and each effect
 * may build a list of base effects. The request sends an empty hash to the "battle_informations"
 * endpoint, and the reply is filled by calling FromHash once on the root, which walks down this
 * tree.
 */
using System;
using System.Collections.Generic;

namespace API {
    /// <summary>
    /// One base of a guild, with its unit's level data and a nested effect under key "c"; every key
    /// here is required, and each int value must be a boxed int or the unboxing cast throws
    /// InvalidCastException.
    /// </summary>
    public class BattleInformationBaseResponse: Response {
        // response
        public int AwakeCount { get; private set; }
        public int BaseLevel { get; private set; }
        public BattleInformationEffectResponse Effect { get; private set; }
        public int Level { get; private set; }
        public int UnitAttributeId { get; private set; }
        public int UnitId { get; private set; }

        public override void FromHash (Dictionary<string, object> hash)
        {
            base.FromHash (hash);
            AwakeCount = (int)hash["a"];
            BaseLevel = (int)hash["b"];
            Effect = new BattleInformationEffectResponse();
            Effect.FromHash((Dictionary<string, object>)hash["c"]);
            Level = (int)hash["d"];
            UnitAttributeId = (int)hash["e"];
            UnitId = (int)hash["f"];
        }
    }
    public class BattleInformationEffectResponse: Response {
        // response
        public string Description { get; private set; }
        public List<BaseEffectResponse> Effects { get; private set; }
        public int Id { get; private set; }
        public float MaxVal { get; private set; }
        public float MinVal { get; private set; }
        public string Name { get; private set; }
        public int TypeId { get; private set; }

        public override void FromHash (Dictionary<string, object> hash)
        {
            base.FromHash (hash);
            Description = (string)hash["a"];
            // Effects is read from key "g" only when present, so it is null on a new instance
            // without it; the remaining keys are read afterwards and are all required.
            if (hash.ContainsKey("g")) {
                Effects = new List<BaseEffectResponse>();
                foreach (var item in ((List<object>)hash["g"])) {
                    var tmpEffects = new BaseEffectResponse();
                    tmpEffects.FromHash((Dictionary<string, object>)item);
                    Effects.Add(tmpEffects);
                }
            }
            Id = (int)hash["b"];
            // An unboxing cast to float succeeds only when the stored value is a boxed float; a
            // boxed double or int would throw InvalidCastException.
            MaxVal = (float)hash["c"];
            MinVal = (float)hash["d"];
            Name = (string)hash["e"];
            TypeId = (int)hash["f"];
        }
    }
    public class BattleInformationGuildResponse: Response {
        // response
        public BattleInformationBaseResponse Base1 { get; private set; }
        public BattleInformationBaseResponse Base2 { get; private set; }
        public BattleInformationBaseResponse Base3 { get; private set; }
        public string Name { get; private set; }
        public string Rank { get; private set; }
        public int Rate { get; private set; }

        public override void FromHash (Dictionary<string, object> hash)
        {
            base.FromHash (hash);
            // Base1, Base2 and Base3 are three separate instances parsed from keys "a", "b" and
            // "c", in that order.
            Base1 = new BattleInformationBaseResponse();
            Base1.FromHash((Dictionary<string, object>)hash["a"]);
            Base2 = new BattleInformationBaseResponse();
            Base2.FromHash((Dictionary<string, object>)hash["b"]);
            Base3 = new BattleInformationBaseResponse();
            Base3.FromHash((Dictionary<string, object>)hash["c"]);
            Name = (string)hash["d"];
            Rank = (string)hash["e"];
            Rate = (int)hash["f"];
        }
    }
    /// <summary>
    /// Ability snapshot with gauge, level, progress and a time count; all seven keys are required.
    /// </summary>
    public class BattleInformationUserAbilityResponse: Response {
        // response
        public int AbilityGauge { get; private set; }
        public string Description { get; private set; }
        public int Id { get; private set; }
        public int Level { get; private set; }
        public string Name { get; private set; }
        public int Progress { get; private set; }
        public int TimeCount { get; private set; }

        public override void FromHash (Dictionary<string, object> hash)
        {
            base.FromHash (hash);
            AbilityGauge = (int)hash["a"];
            Description = (string)hash["b"];
            Id = (int)hash["c"];
            Level = (int)hash["d"];
            Name = (string)hash["e"];
            Progress = (int)hash["f"];
            TimeCount = (int)hash["g"];
        }
    }
    public class BattleInformationUserInfoResponse: Response {
        // response
        public BattleInformationUserAbilityResponse Ability { get; private set; }

        public override void FromHash (Dictionary<string, object> hash)
        {
            base.FromHash (hash);
            // Ability is optional: without key "a" it stays null, so code reading UserInfo.Ability
            // must handle null even though UserInfo itself is always created.
            if (hash.ContainsKey("a")) {
                Ability = new BattleInformationUserAbilityResponse();
                Ability.FromHash((Dictionary<string, object>)hash["a"]);
            }
        }
    }
    public class BattleInformationsRequest: Request {
        /// <summary>
        /// The request carries no parameters, so it serializes to an empty dictionary.
        /// </summary>
        public override System.Collections.Generic.Dictionary<string, object> ToHash()
        {
            var ret = new System.Collections.Generic.Dictionary<string, object>();
            return ret;
        }

        public BattleInformationsRequest() {
            // The endpoint name is fixed at construction, so callers only need to create the
            // object.
            Endpoint = "battle_informations";
        }
    }
    public class BattleInformationsResponse: Response {
        // response
        public string BattleId { get; private set; }
        public BattleInformationGuildResponse EnemyGuild { get; private set; }
        public BattleInformationGuildResponse Guild { get; private set; }
        public List<UpdateInfoResponse> Updates { get; private set; }
        public BattleInformationUserInfoResponse UserInfo { get; private set; }

        public override void FromHash (Dictionary<string, object> hash)
        {
            base.FromHash (hash);
            BattleId = (string)hash["a"];
            // EnemyGuild ("b") and Guild ("c") share one type, so the key is the only thing that
            // tells the two sides apart.
            EnemyGuild = new BattleInformationGuildResponse();
            EnemyGuild.FromHash((Dictionary<string, object>)hash["b"]);
            Guild = new BattleInformationGuildResponse();
            Guild.FromHash((Dictionary<string, object>)hash["c"]);
            if (hash.ContainsKey("d")) {
                Updates = new List<UpdateInfoResponse>();
                foreach (var item in ((List<object>)hash["d"])) {
                    var tmpUpdates = new UpdateInfoResponse();
                    tmpUpdates.FromHash((Dictionary<string, object>)item);
                    Updates.Add(tmpUpdates);
                }
            }
            // UserInfo is always created and requires key "e", even when its own ability data is
            // missing.
            UserInfo = new BattleInformationUserInfoResponse();
            UserInfo.FromHash((Dictionary<string, object>)hash["e"]);
        }
    }
}
