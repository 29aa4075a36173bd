using System.Collections.Generic;

namespace API
{
    public class WaitingUserRequest : Request
    {
        public WaitingUserRequest() {
            Endpoint = "waiting_user";
        }

        public int PlayStyleId { get; set; }

        public override Dictionary<string, object> ToHash()
        {
            var hash = new Dictionary<string, object>();
            hash.Add("a", PlayStyleId);
            return hash;
        }
    }
}
