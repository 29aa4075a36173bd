/*
 * Reads one delivery result. The child master id, count, item id and item type are required under
 * "d", "a", "b" and "c", while the bonus id and params map are optional.
 */
using System.Collections.Generic;

namespace API
{
    public class DeliveryResultResponse : Response
    {
        public int ChildMasterId { get; private set; }
        public int Count { get; private set; }
        public int DeliveryBonusId { get; private set; }
        public int ItemId { get; private set; }
        public int ItemTypeId { get; private set; }
        public Dictionary<string, object> Params { get; private set; }

        public override void FromHash(Dictionary<string, object> hash)
        {
            base.FromHash(hash);
            this.ChildMasterId = (int)hash["d"];
            this.Count = (int)hash["a"];
            // Without "e", DeliveryBonusId stays 0; without "f", Params stays null.
            if (hash.ContainsKey("e"))
            {
                this.DeliveryBonusId = (int)hash["e"];
            }
            this.ItemId = (int)hash["b"];
            this.ItemTypeId = (int)hash["c"];
            if (hash.ContainsKey("f"))
            {
                this.Params = (Dictionary<string, object>)hash["f"];
            }
        }
    }
}
