using System.Collections.Generic;

namespace API
{
    public class StoryUnlockItemInfoResponse : Response
    {
        public int Count { get; private set; }
        public ItemMasterResponse Item { get; private set; }

        public override void FromHash(Dictionary<string, object> hash)
        {
            base.FromHash(hash);
            this.Count = (int)hash["a"];
            this.Item = new ItemMasterResponse();
            this.Item.FromHash((Dictionary<string, object>)hash["b"]);
        }
    }
}
