using System.Collections.Generic;

namespace API
{
    public class StartDashAchievementResponse : Response
    {
        public int ChildMasterId { get; private set; }
        public bool Cleared { get; private set; }
        public int Count { get; private set; }
        public string Description { get; private set; }
        public int Id { get; private set; }
        public bool IsCompleteBonus { get; private set; }
        public int ItemId { get; private set; }
        public string ItemName { get; private set; }
        public Dictionary<string, object> ItemParams { get; private set; }
        public int ItemTypeId { get; private set; }
        public bool Received { get; private set; }
        public int StepId { get; private set; }

        public override void FromHash(Dictionary<string, object> hash)
        {
            base.FromHash(hash);
            this.ChildMasterId = (int)hash["a"];
            this.Cleared = (bool)hash["b"];
            this.Count = (int)hash["c"];
            this.Description = (string)hash["d"];
            this.Id = (int)hash["e"];
            this.IsCompleteBonus = (bool)hash["f"];
            this.ItemId = (int)hash["g"];
            this.ItemName = (string)hash["h"];
            if (hash.ContainsKey("i"))
            {
                this.ItemParams = (Dictionary<string, object>)hash["i"];
            }
            this.ItemTypeId = (int)hash["j"];
            this.Received = (bool)hash["k"];
            this.StepId = (int)hash["l"];
        }
    }
}
