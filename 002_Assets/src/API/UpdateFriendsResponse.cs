/*
 * Turns the list at key "a" into UpdateFriendResultResponse objects, one per element, each parsed
 * by its own FromHash.
 */
using System.Collections.Generic;

namespace API {
    public class UpdateFriendsResponse : Response {

        public List<UpdateFriendResultResponse> Result { get; private set; }

        public override void FromHash(Dictionary<string, object> hash) {
            base.FromHash(hash);
            Result = new List<UpdateFriendResultResponse>();
            // Every element must be a Dictionary<string, object>. An empty list yields an empty
            // Result, not null.
            foreach (var h in (List<object>)hash["a"]) {
                var r = new UpdateFriendResultResponse();
                r.FromHash((Dictionary<string, object>)h);
                Result.Add(r);
            }
        }
    }
}
