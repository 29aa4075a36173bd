/*
 * Builds the "event_ranking_bonus_ranges" request; its only field is EventId, sent under key "a".
 */
namespace API
{
    using System.Collections.Generic;

    public class EventRankingBonusRangesRequest : Request
    {
        public EventRankingBonusRangesRequest()
        {
            this.Endpoint = "event_ranking_bonus_ranges";
        }

        public int EventId
        {
            get;
            set;
        }

        public override Dictionary<string, object> ToHash()
        {
            Dictionary<string, object> dictionary = new Dictionary<string, object>();
            // Key "a" matches the key the other event requests here use for their event id.
            dictionary.Add("a", this.EventId);
            return dictionary;
        }
    }
}
