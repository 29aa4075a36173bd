/*
 * Parses the pickup bonus reply: each nested hash in the list at key "a" is filled into a
 * PickupBonusResponse and added in order.
 */
namespace API
{
    using System.Collections.Generic;

    public class EventPickupBonusesResponse : Response
    {
        public List<PickupBonusResponse> PickupBonuses
        {
            get;
            private set;
        }

        public override void FromHash(Dictionary<string, object> hash)
        {
            base.FromHash(hash);
            this.PickupBonuses = new List<PickupBonusResponse>();
            // An empty list at "a" leaves PickupBonuses empty rather than null, while a missing
            // key throws KeyNotFoundException.
            foreach (object item in (List<object>) hash["a"])
            {
                PickupBonusResponse entry = new PickupBonusResponse();
                entry.FromHash((Dictionary<string, object>) item);
                this.PickupBonuses.Add(entry);
            }
        }
    }
}
