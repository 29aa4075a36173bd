/*
 * Parses up to two nested unit records through UserUnitResponse.FromHash: HelperUnit from "a" and
 * LeaderUnit from "b".
 */
using System.Collections.Generic;

namespace API {
    public class UpdatePlayerUnitResponse : Response {

        public UserUnitResponse HelperUnit { get; private set; }
        public UserUnitResponse LeaderUnit { get; private set; }

        public override void FromHash(Dictionary<string, object> hash) {
            base.FromHash(hash);
            // Each key is optional. When a key is absent, the matching property stays null, so
            // readers need to check both for null.
            if (hash.ContainsKey("a")) {
                HelperUnit = new UserUnitResponse();
                HelperUnit.FromHash((Dictionary<string, object>)hash["a"]);
            }
            if (hash.ContainsKey("b")) {
                LeaderUnit = new UserUnitResponse();
                LeaderUnit.FromHash((Dictionary<string, object>)hash["b"]);
            }
        }
    }
}
