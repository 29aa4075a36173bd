/*
 * Builds the "event_self_rankings" request. Unlike EventRankingsRequest it sends no Rank, only
 * EventId under key "a".
 */
namespace API
{
    using System.Collections.Generic;

    public class EventSelfRankingsRequest : Request
    {
        public EventSelfRankingsRequest()
        {
            this.Endpoint = "event_self_rankings";
        }

        public int EventId
        {
            get;
            set;
        }

        public override Dictionary<string, object> ToHash()
        {
            Dictionary<string, object> dictionary = new Dictionary<string, object>();
            // A new dictionary is built on each call, so changing the returned body does not
            // affect later calls.
            dictionary.Add("a", this.EventId);
            return dictionary;
        }
    }
}
