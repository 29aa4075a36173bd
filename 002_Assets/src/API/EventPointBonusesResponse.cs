/*
 * Parses the point bonus reply into PointBonuses, with one PointBonusResponse per nested hash in
 * the list at key "a". EventDeliveryBonusesResponse uses the same element type.
 */
namespace API
{
    using System.Collections.Generic;

    public class EventPointBonusesResponse : Response
    {
        public List<PointBonusResponse> PointBonuses
        {
            get;
            private set;
        }

        public override void FromHash(Dictionary<string, object> hash)
        {
            base.FromHash(hash);
            // The list is rebuilt on every call, so a second FromHash discards the earlier
            // entries.
            this.PointBonuses = new List<PointBonusResponse>();
            foreach (object item in (List<object>) hash["a"])
            {
                PointBonusResponse entry = new PointBonusResponse();
                entry.FromHash((Dictionary<string, object>) item);
                this.PointBonuses.Add(entry);
            }
        }
    }
}
