using System.Collections.Generic;

namespace API
{
    public class FetchBattleFeverResponse : Response
    {
        public int BeginAt { get; private set; }
        public int EndAt { get; private set; }
        public int Progress { get; private set; }

        public override void FromHash(Dictionary<string, object> hash)
        {
            base.FromHash(hash);
            this.BeginAt = (int)hash["a"];
            this.EndAt = (int)hash["b"];
            this.Progress = (int)hash["c"];
        }
    }
}
