/*
 * Reads a guild battle ability entry from ten required keys, "a" through "j", assigned in the
 * order the properties are declared.
 */
using System.Collections.Generic;

namespace API {
    public class UserGuildBattleAbilityResponse : Response {

        public int AbilityGauge { get; private set; }
        public string Description { get; private set; }
        public bool Equipment { get; private set; }
        public int Id { get; private set; }
        public int Level { get; private set; }
        public int MaxLevel { get; private set; }
        public string Name { get; private set; }
        public int TimeCount { get; private set; }
        public string UserId { get; private set; }
        public float Val { get; private set; }

        public override void FromHash(Dictionary<string, object> hash) {
            base.FromHash(hash);
            // Each cast unboxes directly, so each stored object must be exactly the declared type.
            // A boxed double at "j" for Val, for example, throws InvalidCastException.
            AbilityGauge = (int)hash["a"];
            Description = (string)hash["b"];
            Equipment = (bool)hash["c"];
            Id = (int)hash["d"];
            Level = (int)hash["e"];
            MaxLevel = (int)hash["f"];
            Name = (string)hash["g"];
            TimeCount = (int)hash["h"];
            UserId = (string)hash["i"];
            Val = (float)hash["j"];
        }
    }
}
