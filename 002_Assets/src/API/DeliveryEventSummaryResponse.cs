/*
 * Reads an event summary: the delivery item's id, name and unit name from "a", "b" and "c",
 * followed by the navigator and story lists from arrays "e" and "f". Every key read here is
 * required and throws KeyNotFoundException when missing.
 */
using System.Collections.Generic;

namespace API
{
    public class DeliveryEventSummaryResponse : Response
    {
        public int DeliveryItemId { get; private set; }
        public string DeliveryItemName { get; private set; }
        public string DeliveryItemUnitName { get; private set; }
        public List<NavigatorResponse> Navigators { get; private set; }
        public List<EventStoryResponse> Stories { get; private set; }

        public override void FromHash(Dictionary<string, object> hash)
        {
            base.FromHash(hash);
            this.DeliveryItemId = (int)hash["a"];
            this.DeliveryItemName = (string)hash["b"];
            this.DeliveryItemUnitName = (string)hash["c"];
            // Each array element must be a Dictionary<string, object> and is decoded by the
            // element type's own FromHash; an empty array gives an empty list.
            this.Navigators = new List<NavigatorResponse>();
            foreach (var item in (List<object>)hash["e"]) {
                var navigatorsItem = new NavigatorResponse();
                navigatorsItem.FromHash((Dictionary<string, object>)item);
                this.Navigators.Add(navigatorsItem);
            }
            this.Stories = new List<EventStoryResponse>();
            foreach (var item in (List<object>)hash["f"]) {
                var storiesItem = new EventStoryResponse();
                storiesItem.FromHash((Dictionary<string, object>)item);
                this.Stories.Add(storiesItem);
            }
        }
    }
}
