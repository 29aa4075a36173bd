using System.Collections.Generic;

namespace API
{
    public class FetchAllUnitsResponse : Response
    {
        public List<UserUnitResponse> Units { get; private set; }

        public override void FromHash(Dictionary<string, object> hash)
        {
            base.FromHash(hash);
            this.Units = new List<UserUnitResponse>();
            foreach (var item in (List<object>)hash["a"]) {
                var unitsItem = new UserUnitResponse();
                unitsItem.FromHash((Dictionary<string, object>)item);
                this.Units.Add(unitsItem);
            }
        }
    }
}
