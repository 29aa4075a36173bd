using System.Collections.Generic;

namespace API
{
    public class WatchedUnitNewBadgeResponse : Response
    {
        public List<UserUnitResponse> UpdateUnits { get; private set; }

        public override void FromHash(Dictionary<string, object> hash)
        {
            base.FromHash(hash);
            this.UpdateUnits = new List<UserUnitResponse>();
            foreach (var item in (List<object>)hash["a"]) {
                var updateUnitsItem = new UserUnitResponse();
                updateUnitsItem.FromHash((Dictionary<string, object>)item);
                this.UpdateUnits.Add(updateUnitsItem);
            }
        }
    }
}
