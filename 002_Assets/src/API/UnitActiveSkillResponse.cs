using System.Collections.Generic;

namespace API
{
    public class UnitActiveSkillResponse : Response
    {
        public int AtkRange { get; private set; }
        public int AtkReach { get; private set; }
        public List<object> BaseParamMap { get; private set; }
        public List<object> ChainBoostParam { get; private set; }
        public string Description { get; private set; }
        public int MaxGauge { get; private set; }
        public int MaxLevel { get; private set; }
        public int MotionType { get; private set; }
        public string Name { get; private set; }
        public int TargetId { get; private set; }
        public int TypeId { get; private set; }

        public override void FromHash(Dictionary<string, object> hash)
        {
            base.FromHash(hash);
            this.AtkRange = (int)hash["a"];
            this.AtkReach = (int)hash["b"];
            this.BaseParamMap = (List<object>)hash["c"];
            this.ChainBoostParam = (List<object>)hash["d"];
            this.Description = (string)hash["e"];
            this.MaxGauge = (int)hash["f"];
            this.MaxLevel = (int)hash["g"];
            this.MotionType = (int)hash["h"];
            this.Name = (string)hash["i"];
            this.TargetId = (int)hash["j"];
            this.TypeId = (int)hash["k"];
        }
    }
}
