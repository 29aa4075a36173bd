/*
 * Reads three required ints from "a", "b" and "d", then parses the list at "c" into Updates.
 */
using System.Collections.Generic;

namespace API {
    public class UseUnlockQuestItemResponse : Response {

        public int LastQuestUnlockedAt { get; private set; }
        public int LastUnlockAreaId { get; private set; }
        public int LastUnlockAvailableMinutes { get; private set; }
        public List<UpdateInfoResponse> Updates { get; private set; }

        public override void FromHash(Dictionary<string, object> hash) {
            base.FromHash(hash);
            // UserResponse has fields with these same three names but reads them from "i", "j" and
            // "ad". The letters differ between the two messages, so their key maps are not
            // interchangeable.
            LastQuestUnlockedAt = (int)hash["a"];
            LastUnlockAreaId = (int)hash["b"];
            LastUnlockAvailableMinutes = (int)hash["d"];
            Updates = new List<UpdateInfoResponse>();
            foreach (var h in (List<object>)hash["c"]) {
                var r = new UpdateInfoResponse();
                r.FromHash((Dictionary<string, object>)h);
                Updates.Add(r);
            }
        }
    }
}
