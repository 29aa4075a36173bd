/*
 * Reads one chapter record from a decoded payload. All four keys "a" to "d" are required, so a
 * missing key throws KeyNotFoundException and a wrongly boxed value throws InvalidCastException.
 */
using System.Collections.Generic;

namespace API
{
    public class ChapterMasterDataResponse : Response
    {
        public bool Disabled { get; private set; }
        public int Id { get; private set; }
        public string Name { get; private set; }
        public int Type { get; private set; }

        public override void FromHash(Dictionary<string, object> hash)
        {
            base.FromHash(hash);
            this.Disabled = (bool)hash["a"];
            this.Id = (int)hash["b"];
            this.Name = (string)hash["c"];
            this.Type = (int)hash["d"];
        }
    }
}
