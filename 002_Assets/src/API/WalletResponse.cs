using System.Collections.Generic;

namespace API
{
    public class WalletResponse : Response
    {
        public int FreeCount { get; private set; }
        public int PayCount { get; private set; }

        public override void FromHash(Dictionary<string, object> hash)
        {
            base.FromHash(hash);
            this.FreeCount = (int)hash["a"];
            this.PayCount = (int)hash["b"];
        }
    }
}
