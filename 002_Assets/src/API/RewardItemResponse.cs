using System.Collections.Generic;

namespace API
{
    public class RewardItemResponse : Response
    {
        public int Count { get; private set; }
        public ItemMasterResponse Item { get; private set; }
        public RegaliaDetailDataResponse RegaliaDetail { get; private set; }

        public override void FromHash(Dictionary<string, object> hash)
        {
            base.FromHash(hash);
            this.Count = (int)hash["a"];
            this.Item = new ItemMasterResponse();
            this.Item.FromHash((Dictionary<string, object>)hash["b"]);
            if (hash.ContainsKey("c"))
            {
                this.RegaliaDetail = new RegaliaDetailDataResponse();
                this.RegaliaDetail.FromHash((Dictionary<string, object>)hash["c"]);
            }
        }
    }
}
