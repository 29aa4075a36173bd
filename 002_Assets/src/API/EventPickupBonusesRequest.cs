/*
 * Builds the "event_pickup_bonuses" request. ToHash returns a new dictionary holding only EventId
 * under key "a", so each call yields an independent body.
 */
namespace API
{
    using System.Collections.Generic;

    public class EventPickupBonusesRequest : Request
    {
        public EventPickupBonusesRequest()
        {
            this.Endpoint = "event_pickup_bonuses";
        }

        public int EventId
        {
            get;
            set;
        }

        public override Dictionary<string, object> ToHash()
        {
            Dictionary<string, object> dictionary = new Dictionary<string, object>();
            dictionary.Add("a", this.EventId);
            return dictionary;
        }
    }
}
