/*
 * Builds the "event_user_delivery_status" request for one event, sending EventId under key "a" in
 * a newly built dictionary.
 */
namespace API
{
    using System.Collections.Generic;

    public class EventUserDeliveryStatusRequest : Request
    {
        public EventUserDeliveryStatusRequest()
        {
            this.Endpoint = "event_user_delivery_status";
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
