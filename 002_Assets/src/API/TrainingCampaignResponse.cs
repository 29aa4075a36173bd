using System.Collections.Generic;

namespace API
{
    public class TrainingCampaignResponse : Response
    {
        public int BeginAt { get; private set; }
        public int EndAt { get; private set; }
        public string Name { get; private set; }

        public override void FromHash(Dictionary<string, object> hash)
        {
            base.FromHash(hash);
            this.BeginAt = (int)hash["a"];
            this.EndAt = (int)hash["b"];
            this.Name = (string)hash["c"];
        }
    }
}
