/*
 * Builds the "event_ranking_bonuses" request, carrying the event id under key "a"; ToHash makes a
 * new dictionary on each call.
 */
namespace API
{
    using System.Collections.Generic;

    public class EventRankingBonusesRequest : Request
    {
        public EventRankingBonusesRequest()
        {
            this.Endpoint = "event_ranking_bonuses";
        }

        public int EventId
        {
            get;
            set;
        }

        public override Dictionary<string, object> ToHash()
        {
            Dictionary<string, object> dictionary = new Dictionary<string, object>();
            // EventId defaults to 0 if the caller never sets it, and 0 is then sent as is.
            dictionary.Add("a", this.EventId);
            return dictionary;
        }
    }
}
