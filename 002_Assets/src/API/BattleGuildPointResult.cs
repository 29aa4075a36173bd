/*
 * Reads a guild point result from a server hash: two required int values, plus two optional
 * dictionaries that are stored as given without further parsing.
 */
using System.Collections.Generic;

namespace API {
    public class BattleGuildPointResultResponse: Response {
        // response
        public int Current { get; private set; }
        public Dictionary<string, object> Rates { get; private set; }
        public int Value { get; private set; }
        public Dictionary<string, object> Values { get; private set; }

        public override void FromHash (Dictionary<string, object> hash)
        {
            base.FromHash (hash);
            Current = (int)hash["a"];
            // When "b" or "d" is absent the matching dictionary is not assigned, so it is null on
            // a new instance and readers must check for null.
            if (hash.ContainsKey("b")) {
                Rates = (Dictionary<string, object>)hash["b"];
            }
            Value = (int)hash["c"];
            if (hash.ContainsKey("d")) {
                Values = (Dictionary<string, object>)hash["d"];
            }
        }
    }
}
