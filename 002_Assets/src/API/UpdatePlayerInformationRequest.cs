/*
 * Packs the message under "a" and the name under "b" for update_player_information. Both are
 * always added, so a property left unset is sent as a null value.
 */
using System.Collections.Generic;

namespace API {
    public class UpdatePlayerInformationRequest : Request {

        public UpdatePlayerInformationRequest() {
            Endpoint = "update_player_information";
        }

        public string Message { get; set; }
        public string Name { get; set; }

        public override Dictionary<string, object> ToHash() {
            var param = new Dictionary<string, object>();
            param.Add("a", Message);
            param.Add("b", Name);
            return param;
        }
    }
}
