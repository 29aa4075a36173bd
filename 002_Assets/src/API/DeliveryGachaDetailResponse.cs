/*
 * Reads the lineup of a delivery gacha as a list built from the required array under "a", decoding
 * each element into a lineup entry; an empty array gives an empty list.
 */
using System.Collections.Generic;

namespace API
{
    public class DeliveryGachaDetailResponse : Response
    {
        public List<DeliveryLineupResponse> Lineups { get; private set; }

        public override void FromHash(Dictionary<string, object> hash)
        {
            base.FromHash(hash);
            this.Lineups = new List<DeliveryLineupResponse>();
            foreach (var item in (List<object>)hash["a"]) {
                var lineupsItem = new DeliveryLineupResponse();
                lineupsItem.FromHash((Dictionary<string, object>)item);
                this.Lineups.Add(lineupsItem);
            }
        }
    }
}
