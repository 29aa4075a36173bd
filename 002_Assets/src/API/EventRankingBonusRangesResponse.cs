/*
 * Parses the ranking bonus ranges reply: every nested hash in the list at key "a" becomes a
 * RankingBonusRangeResponse, kept in the order the server sent them.
 */
namespace API
{
    using System.Collections.Generic;

    public class EventRankingBonusRangesResponse : Response
    {
        public List<RankingBonusRangeResponse> RankingBonusRanges
        {
            get;
            private set;
        }

        public override void FromHash(Dictionary<string, object> hash)
        {
            base.FromHash(hash);
            // The list is always replaced with a new one, so it is never null after a successful
            // parse.
            this.RankingBonusRanges = new List<RankingBonusRangeResponse>();
            foreach (object item in (List<object>) hash["a"])
            {
                RankingBonusRangeResponse entry = new RankingBonusRangeResponse();
                entry.FromHash((Dictionary<string, object>) item);
                this.RankingBonusRanges.Add(entry);
            }
        }
    }
}
