/*
 * Builds the "delivery_event_summary" request body, holding only the event id under key "a"; a new
 * dictionary is built on every call.
 */
using System.Collections.Generic;

namespace API
{
    public class DeliveryEventSummaryRequest : Request
    {
        public DeliveryEventSummaryRequest() {
            Endpoint = "delivery_event_summary";
        }

        public int EventId { get; set; }

        public override Dictionary<string, object> ToHash()
        {
            var hash = new Dictionary<string, object>();
            hash.Add("a", EventId);
            return hash;
        }
    }
}
