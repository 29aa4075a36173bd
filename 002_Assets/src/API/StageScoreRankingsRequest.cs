using System.Collections.Generic;

namespace API
{
    public class StageScoreRankingsRequest : Request
    {
        public StageScoreRankingsRequest() {
            Endpoint = "stage_score_rankings";
        }

        public int StageId { get; set; }

        public override Dictionary<string, object> ToHash()
        {
            var hash = new Dictionary<string, object>();
            hash.Add("a", StageId);
            return hash;
        }
    }
}
