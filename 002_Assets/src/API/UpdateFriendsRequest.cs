/*
 * Packs the Friends list under key "a" for the update_friends call, passing its untyped elements
 * as they are.
 */
using System.Collections.Generic;

namespace API {
    public class UpdateFriendsRequest : Request {

        public UpdateFriendsRequest() {
            Endpoint = "update_friends";
            // Friends starts as an empty list, so ToHash sends an empty list rather than null when
            // nothing is added. The public setter can still replace it.
            Friends = new List<object>();
        }

        public List<object> Friends { get; set; }

        public override Dictionary<string, object> ToHash() {
            var param = new Dictionary<string, object>();
            param.Add("a", Friends);
            return param;
        }
    }
}
