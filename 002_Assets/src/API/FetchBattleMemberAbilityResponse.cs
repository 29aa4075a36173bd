using System.Collections.Generic;

namespace API
{
    public class FetchBattleMemberAbilityResponse : Response
    {
        public string Description { get; private set; }
        public bool IsEnemy { get; private set; }
        public int Level { get; private set; }
        public string Name { get; private set; }
        public int UnitId { get; private set; }
        public string UserId { get; private set; }

        public override void FromHash(Dictionary<string, object> hash)
        {
            base.FromHash(hash);
            this.Description = (string)hash["a"];
            this.IsEnemy = (bool)hash["b"];
            this.Level = (int)hash["c"];
            this.Name = (string)hash["d"];
            this.UnitId = (int)hash["e"];
            this.UserId = (string)hash["f"];
        }
    }
}
