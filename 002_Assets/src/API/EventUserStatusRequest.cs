/*
 * Builds the "event_user_status" request. Its body holds only EventId under key "a", as in every
 * single-event request here.
 */
namespace API
{
    using System.Collections.Generic;

    public class EventUserStatusRequest : Request
    {
        public EventUserStatusRequest()
        {
            this.Endpoint = "event_user_status";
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
