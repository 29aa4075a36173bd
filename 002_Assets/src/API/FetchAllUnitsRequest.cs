using System.Collections.Generic;

namespace API
{
    public class FetchAllUnitsRequest : Request
    {
        public FetchAllUnitsRequest() {
            Endpoint = "fetch_all_units";
        }

        public override Dictionary<string, object> ToHash()
        {
            var hash = new Dictionary<string, object>();
            return hash;
        }
    }
}
