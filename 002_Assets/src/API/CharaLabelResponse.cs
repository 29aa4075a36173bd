/*
 * Wraps a single required string under key "a" as the speaker; a missing key throws
 * KeyNotFoundException.
 */
using System.Collections.Generic;

namespace API
{
    public class CharaLabelResponse : Response
    {
        public string Speaker { get; private set; }

        public override void FromHash(Dictionary<string, object> hash)
        {
            base.FromHash(hash);
            this.Speaker = (string)hash["a"];
        }
    }
}
