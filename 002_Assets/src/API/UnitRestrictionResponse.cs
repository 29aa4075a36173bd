using System.Collections.Generic;

namespace API
{
    public class UnitRestrictionResponse : Response
    {
        public int Type { get; private set; }
        public List<object> Values { get; private set; }

        public override void FromHash(Dictionary<string, object> hash)
        {
            base.FromHash(hash);
            this.Type = (int)hash["a"];
            this.Values = (List<object>)hash["b"];
        }
    }
}
