/*
 * Parses the changed unit from the nested dictionary at "b" into UpdateUnit. It then parses each
 * dictionary in the list at "a" into an UpdateInfoResponse in Updates.
 */
using System.Collections.Generic;

namespace API {
    public class UseUnitExceedLimitItemResponse : Response {

        public UserUnitResponse UpdateUnit { get; private set; }
        public List<UpdateInfoResponse> Updates { get; private set; }

        public override void FromHash(Dictionary<string, object> hash) {
            base.FromHash(hash);
            UpdateUnit = new UserUnitResponse();
            // Unlike the guarded units in UpdatePlayerUnitResponse, key "b" is read directly. A
            // payload without it throws, and once this line runs UpdateUnit is never null.
            UpdateUnit.FromHash((Dictionary<string, object>)hash["b"]);
            Updates = new List<UpdateInfoResponse>();
            foreach (var h in (List<object>)hash["a"]) {
                var r = new UpdateInfoResponse();
                r.FromHash((Dictionary<string, object>)h);
                Updates.Add(r);
            }
        }
    }
}
