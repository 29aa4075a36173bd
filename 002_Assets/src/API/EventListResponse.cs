/*
 * Parses the event list reply by turning each nested hash in the list under key "a" into an
 * EventResponse, kept in server order.
 */
namespace API
{
    using System.Collections.Generic;

    public class EventListResponse : Response
    {
        public List<EventResponse> Events
        {
            get;
            private set;
        }

        public override void FromHash(Dictionary<string, object> hash)
        {
            base.FromHash(hash);
            this.Events = new List<EventResponse>();
            // Key "a" must exist and hold a List<object> of dictionaries, or the casts throw.
            foreach (object item in (List<object>) hash["a"])
            {
                EventResponse entry = new EventResponse();
                entry.FromHash((Dictionary<string, object>) item);
                this.Events.Add(entry);
            }
        }
    }
}
