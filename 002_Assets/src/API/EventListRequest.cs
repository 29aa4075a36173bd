/*
 * Request for the "event_list" endpoint; it sends an empty body, so ToHash has no fields to add.
 */
namespace API
{
    using System.Collections.Generic;

    public class EventListRequest : Request
    {
        public EventListRequest()
        {
            this.Endpoint = "event_list";
        }

        public override Dictionary<string, object> ToHash()
        {
            return new Dictionary<string, object>();
        }
    }
}
