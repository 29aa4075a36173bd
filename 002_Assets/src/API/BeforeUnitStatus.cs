/*
 * Reads a unit's awakening count and maximum attack and HP from three required keys, each of which
 * must hold a boxed int.
 */
using System.Collections.Generic;

namespace API {
    public class BeforeUnitStatusResponse: Response {
        // response
        public int AwakeCount { get; private set; }
        public int MaxAtk { get; private set; }
        public int MaxHp { get; private set; }

        public override void FromHash (Dictionary<string, object> hash)
        {
            base.FromHash (hash);
            AwakeCount = (int)hash["a"];
            MaxAtk = (int)hash["b"];
            MaxHp = (int)hash["c"];
        }
    }
}
