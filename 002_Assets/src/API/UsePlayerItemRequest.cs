/*
 * Packs the int PlayerItemId under key "a" for the use_player_item call. An id left unset is sent
 * as 0.
 */
using System.Collections.Generic;

namespace API {
    public class UsePlayerItemRequest : Request {

        public UsePlayerItemRequest() {
            Endpoint = "use_player_item";
        }

        public int PlayerItemId { get; set; }

        public override Dictionary<string, object> ToHash() {
            var param = new Dictionary<string, object>();
            param.Add("a", PlayerItemId);
            return param;
        }
    }
}
