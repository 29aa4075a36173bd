using System.Collections.Generic;

namespace API
{
    public class WatchedUnitNewBadgeRequest : Request
    {
        public WatchedUnitNewBadgeRequest() {
            Endpoint = "watched_unit_new_badge";
        }

        public List<object> UnitIds { get; set; }

        public override Dictionary<string, object> ToHash()
        {
            var hash = new Dictionary<string, object>();
            hash.Add("a", UnitIds);
            return hash;
        }
    }
}
