/*
 * Parses the battle rules from a server hash: a float damage correction rate, two dictionaries
 * kept unparsed, and an optional overkill limit.
 */
using System.Collections.Generic;

namespace API {
    public class BattleRegulationResponse: Response {
        // response
        public float DamageCorrectRate { get; private set; }
        public Dictionary<string, object> GuardDamageCutRateMap { get; private set; }
        public Dictionary<string, object> GuardThresholdMap { get; private set; }
        public int MaxOverKillCount { get; private set; }

        public override void FromHash (Dictionary<string, object> hash)
        {
            base.FromHash (hash);
            DamageCorrectRate = (float)hash["a"];
            GuardDamageCutRateMap = (Dictionary<string, object>)hash["b"];
            GuardThresholdMap = (Dictionary<string, object>)hash["c"];
            // Without key "d", MaxOverKillCount keeps its default of 0 on a new instance, which
            // reads the same as a sent 0.
            if (hash.ContainsKey("d")) {
                MaxOverKillCount = (int)hash["d"];
            }
        }
    }
}
