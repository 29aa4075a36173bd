using System.Collections.Generic;

namespace API
{
    public class UnitDressupResponse : Response
    {
        public int BackId { get; private set; }
        public int FaceId { get; private set; }
        public int HeadId { get; private set; }
        public int NeckId { get; private set; }
        public int SkinId { get; private set; }
        public int TailId { get; private set; }

        public override void FromHash(Dictionary<string, object> hash)
        {
            base.FromHash(hash);
            this.BackId = (int)hash["a"];
            this.FaceId = (int)hash["b"];
            this.HeadId = (int)hash["c"];
            this.NeckId = (int)hash["d"];
            this.SkinId = (int)hash["e"];
            this.TailId = (int)hash["f"];
        }
    }
}
