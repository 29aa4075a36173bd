/*
 * Takes no parameters. ToHash returns a fresh empty dictionary, so only the update_friend_badge
 * endpoint name sets this request apart.
 */
using System.Collections.Generic;

namespace API {
    public class UpdateFriendBadgeRequest : Request {

        public UpdateFriendBadgeRequest() {
            Endpoint = "update_friend_badge";
        }

        public override Dictionary<string, object> ToHash() {
            var param = new Dictionary<string, object>();
            return param;
        }
    }
}
