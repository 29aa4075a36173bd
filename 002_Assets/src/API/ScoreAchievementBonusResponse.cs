using System.Collections.Generic;

namespace API
{
    public class ScoreAchievementBonusResponse : Response
    {
        public int Count { get; private set; }
        public int Id { get; private set; }
        public ItemMasterResponse Item { get; private set; }
        public string NecessaryPointText { get; private set; }
        public string Rank { get; private set; }
        public RegaliaDetailDataResponse RegaliaDetail { get; private set; }

        public override void FromHash(Dictionary<string, object> hash)
        {
            base.FromHash(hash);
            this.Count = (int)hash["a"];
            this.Id = (int)hash["b"];
            this.Item = new ItemMasterResponse();
            this.Item.FromHash((Dictionary<string, object>)hash["c"]);
            this.NecessaryPointText = (string)hash["d"];
            this.Rank = (string)hash["e"];
            if (hash.ContainsKey("f"))
            {
                this.RegaliaDetail = new RegaliaDetailDataResponse();
                this.RegaliaDetail.FromHash((Dictionary<string, object>)hash["f"]);
            }
        }
    }
}
