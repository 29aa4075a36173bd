/*
 * Builds the "event_rankings" request with two fields: EventId under key "a" and Rank under key
 * "b".
 */
namespace API
{
    using System.Collections.Generic;

    public class EventRankingsRequest : Request
    {
        public EventRankingsRequest()
        {
            this.Endpoint = "event_rankings";
        }

        public int EventId
        {
            get;
            set;
        }

        public int Rank
        {
            get;
            set;
        }

        public override Dictionary<string, object> ToHash()
        {
            Dictionary<string, object> dictionary = new Dictionary<string, object>();
            dictionary.Add("a", this.EventId);
            // Both fields are always sent, so an unset Rank goes out as 0.
            dictionary.Add("b", this.Rank);
            return dictionary;
        }
    }
}
