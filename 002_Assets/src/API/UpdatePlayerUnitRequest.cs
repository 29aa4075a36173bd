/*
 * Packs the int Type under "a" and the UnitId string under "b" for update_player_unit. Both are
 * always written, so an unset Type goes out as 0 and an unset UnitId as null.
 */
using System.Collections.Generic;

namespace API {
    public class UpdatePlayerUnitRequest : Request {

        public UpdatePlayerUnitRequest() {
            Endpoint = "update_player_unit";
        }

        public int Type { get; set; }
        public string UnitId { get; set; }

        public override Dictionary<string, object> ToHash() {
            var param = new Dictionary<string, object>();
            param.Add("a", Type);
            param.Add("b", UnitId);
            return param;
        }
    }
}
