using System.Collections.Generic;

namespace API
{
    public class FetchBattleOccupationBonusResponse : Response
    {
        public int Base1 { get; private set; }
        public int Base2 { get; private set; }
        public int Base3 { get; private set; }
        public int BaseType1 { get; private set; }
        public int BaseType2 { get; private set; }
        public int BaseType3 { get; private set; }

        public override void FromHash(Dictionary<string, object> hash)
        {
            base.FromHash(hash);
            this.Base1 = (int)hash["a"];
            this.Base2 = (int)hash["b"];
            this.Base3 = (int)hash["c"];
            this.BaseType1 = (int)hash["d"];
            this.BaseType2 = (int)hash["e"];
            this.BaseType3 = (int)hash["f"];
        }
    }
}
