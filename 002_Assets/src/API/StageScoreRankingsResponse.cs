using System.Collections.Generic;

namespace API
{
    public class StageScoreRankingsResponse : Response
    {
        public List<RankingResponse> Rankings { get; private set; }

        public override void FromHash(Dictionary<string, object> hash)
        {
            base.FromHash(hash);
            this.Rankings = new List<RankingResponse>();
            foreach (var item in (List<object>)hash["a"]) {
                var rankingsItem = new RankingResponse();
                rankingsItem.FromHash((Dictionary<string, object>)item);
                this.Rankings.Add(rankingsItem);
            }
        }
    }
}
