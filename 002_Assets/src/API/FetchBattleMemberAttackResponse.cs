using System.Collections.Generic;

namespace API
{
    public class FetchBattleMemberAttackResponse : Response
    {
        public int Base { get; private set; }
        public int Point { get; private set; }
        public int UnitId { get; private set; }
        public string UserId { get; private set; }

        public override void FromHash(Dictionary<string, object> hash)
        {
            base.FromHash(hash);
            this.Base = (int)hash["a"];
            this.Point = (int)hash["b"];
            this.UnitId = (int)hash["c"];
            this.UserId = (string)hash["d"];
        }
    }
}
