using System.Collections.Generic;

namespace API
{
    public class WaveEnemyInfoResponse : Response
    {
        public int Coin { get; private set; }
        public int Id { get; private set; }
        public int PositionId { get; private set; }

        public override void FromHash(Dictionary<string, object> hash)
        {
            base.FromHash(hash);
            this.Coin = (int)hash["a"];
            this.Id = (int)hash["b"];
            this.PositionId = (int)hash["c"];
        }
    }
}
