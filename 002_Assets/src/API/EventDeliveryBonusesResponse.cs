/*
 * Parses the delivery bonus reply by walking the list under key "a" in order. Each element is a
 * nested hash that becomes a PointBonusResponse filled by its own FromHash.
 */
namespace API
{
    using System.Collections.Generic;

    public class EventDeliveryBonusesResponse : Response
    {
        public List<PointBonusResponse> DeliveryBonuses
        {
            get;
            private set;
        }

        public override void FromHash(Dictionary<string, object> hash)
        {
            base.FromHash(hash);
            // A fresh list is made on each call, so parsing again replaces the entries rather than
            // appending to them.
            this.DeliveryBonuses = new List<PointBonusResponse>();
            foreach (object item in (List<object>) hash["a"])
            {
                PointBonusResponse entry = new PointBonusResponse();
                entry.FromHash((Dictionary<string, object>) item);
                this.DeliveryBonuses.Add(entry);
            }
        }
    }
}
