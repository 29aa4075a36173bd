/*
 * Parses the ranking bonuses reply by filling one RankingBonusResponse for each nested hash in the
 * list at key "a".
 */
namespace API
{
    using System.Collections.Generic;

    public class EventRankingBonusesResponse : Response
    {
        public List<RankingBonusResponse> RankingBonuses
        {
            get;
            private set;
        }

        public override void FromHash(Dictionary<string, object> hash)
        {
            base.FromHash(hash);
            this.RankingBonuses = new List<RankingBonusResponse>();
            // Each element must be a Dictionary<string, object>. Any other element type throws
            // InvalidCastException partway through the loop and leaves a partly filled list.
            foreach (object item in (List<object>) hash["a"])
            {
                RankingBonusResponse entry = new RankingBonusResponse();
                entry.FromHash((Dictionary<string, object>) item);
                this.RankingBonuses.Add(entry);
            }
        }
    }
}
