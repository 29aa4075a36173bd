/*
 * Holds the outcome for one friend. The id at "a" and the result flag at "c" are required. The
 * message at "b" is read only if present and otherwise stays null. UpdateFriendsResponse builds
 * these one element at a time.
 */
using System.Collections.Generic;

namespace API {
    public class UpdateFriendResultResponse : Response {

        public string Id { get; private set; }
        public string Message { get; private set; }
        public bool Result { get; private set; }

        public override void FromHash(Dictionary<string, object> hash) {
            base.FromHash(hash);
            Id = (string)hash["a"];
            if (hash.ContainsKey("b")) {
                Message = (string)hash["b"];
            }
            Result = (bool)hash["c"];
        }
    }
}
