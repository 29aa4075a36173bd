/*
 * Reads the required int BeforeStamina from "b", then builds Updates from the list at "a", one
 * UpdateInfoResponse per element.
 */
using System.Collections.Generic;

namespace API {
    public class UsePlayerItemResponse : Response {

        public int BeforeStamina { get; private set; }
        public List<UpdateInfoResponse> Updates { get; private set; }

        public override void FromHash(Dictionary<string, object> hash) {
            base.FromHash(hash);
            BeforeStamina = (int)hash["b"];
            Updates = new List<UpdateInfoResponse>();
            // The list at "a" must be present and hold only dictionaries. An empty list leaves
            // Updates empty rather than null.
            foreach (var h in (List<object>)hash["a"]) {
                var r = new UpdateInfoResponse();
                r.FromHash((Dictionary<string, object>)h);
                Updates.Add(r);
            }
        }
    }
}
