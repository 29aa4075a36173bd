using System.Collections.Generic;

namespace API
{
    public class FetchBattleDefLevelResponse : Response
    {
        public int Base1 { get; private set; }
        public int Base2 { get; private set; }
        public int Base3 { get; private set; }

        public override void FromHash(Dictionary<string, object> hash)
        {
            base.FromHash(hash);
            this.Base1 = (int)hash["a"];
            this.Base2 = (int)hash["b"];
            this.Base3 = (int)hash["c"];
        }
    }
}
