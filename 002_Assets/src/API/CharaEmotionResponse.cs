/*
 * Wraps a single required string under key "a" as the emotion type; a missing key throws
 * KeyNotFoundException.
 */
using System.Collections.Generic;

namespace API
{
    public class CharaEmotionResponse : Response
    {
        public string Type { get; private set; }

        public override void FromHash(Dictionary<string, object> hash)
        {
            base.FromHash(hash);
            this.Type = (string)hash["a"];
        }
    }
}
