using System.Collections.Generic;

namespace API
{
    public class FetchBattleUserAbilityResponse : Response
    {
        public int AvailableAt { get; private set; }

        public override void FromHash(Dictionary<string, object> hash)
        {
            base.FromHash(hash);
            this.AvailableAt = (int)hash["a"];
        }
    }
}
