/*
 * Reads one degree record, with the asset name under "a", the id under "b" and the name under "c".
 * All three are required, so a missing key throws KeyNotFoundException.
 */
using System.Collections.Generic;

namespace API
{
    public class DegreeResponse : Response
    {
        public string AssetName { get; private set; }
        public int Id { get; private set; }
        public string Name { get; private set; }

        public override void FromHash(Dictionary<string, object> hash)
        {
            base.FromHash(hash);
            this.AssetName = (string)hash["a"];
            this.Id = (int)hash["b"];
            this.Name = (string)hash["c"];
        }
    }
}
