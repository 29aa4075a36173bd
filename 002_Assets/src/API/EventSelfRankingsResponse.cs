/*
 * Parses the self ranking reply: ItemsPerPage comes from key "b" and one RankingResponse from each
 * nested hash in the list at "a". Unlike EventRankingsResponse, there is no last-page flag.
 */
namespace API
{
    using System.Collections.Generic;

    public class EventSelfRankingsResponse : Response
    {
        public int ItemsPerPage
        {
            get;
            private set;
        }

        public List<RankingResponse> Rankings
        {
            get;
            private set;
        }

        public override void FromHash(Dictionary<string, object> hash)
        {
            base.FromHash(hash);
            this.ItemsPerPage = (int) hash["b"];
            // The list is rebuilt on each call; an empty list at "a" gives an empty, non-null
            // Rankings.
            this.Rankings = new List<RankingResponse>();
            foreach (object item in (List<object>) hash["a"])
            {
                RankingResponse entry = new RankingResponse();
                entry.FromHash((Dictionary<string, object>) item);
                this.Rankings.Add(entry);
            }
        }
    }
}
