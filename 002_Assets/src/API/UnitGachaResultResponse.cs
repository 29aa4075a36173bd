using System.Collections.Generic;

namespace API
{
    public class UnitGachaResultResponse : Response
    {
        public BeforeUnitStatusResponse BeforeUnitStatus { get; private set; }
        public string Id { get; private set; }
        public int MasterId { get; private set; }
        public int RarityId { get; private set; }
        public int ResultStatus { get; private set; }

        public override void FromHash(Dictionary<string, object> hash)
        {
            base.FromHash(hash);
            if (hash.ContainsKey("a"))
            {
                this.BeforeUnitStatus = new BeforeUnitStatusResponse();
                this.BeforeUnitStatus.FromHash((Dictionary<string, object>)hash["a"]);
            }
            this.Id = (string)hash["b"];
            this.MasterId = (int)hash["c"];
            this.RarityId = (int)hash["d"];
            this.ResultStatus = (int)hash["e"];
        }
    }
}
