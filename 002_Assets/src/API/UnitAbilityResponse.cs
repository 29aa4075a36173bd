using System.Collections.Generic;

namespace API
{
    public class UnitAbilityResponse : Response
    {
        public AbilityResponse Ability { get; private set; }
        public int Level { get; private set; }
        public int RequiredAwakeCount { get; private set; }

        public override void FromHash(Dictionary<string, object> hash)
        {
            base.FromHash(hash);
            this.Ability = new AbilityResponse();
            this.Ability.FromHash((Dictionary<string, object>)hash["a"]);
            this.Level = (int)hash["b"];
            this.RequiredAwakeCount = (int)hash["c"];
        }
    }
}
