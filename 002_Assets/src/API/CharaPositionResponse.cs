/*
 * Wraps a single required string under key "a" as the side; a missing key throws
 * KeyNotFoundException.
 */
using System.Collections.Generic;

namespace API
{
    public class CharaPositionResponse : Response
    {
        public string Side { get; private set; }

        public override void FromHash(Dictionary<string, object> hash)
        {
            base.FromHash(hash);
            this.Side = (string)hash["a"];
        }
    }
}
