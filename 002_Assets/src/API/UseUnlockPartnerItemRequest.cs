/*
 * Packs the target UnitId under "a" for the use_unlock_partner_item call. A null UnitId is stored
 * as a null value.
 */
using System.Collections.Generic;

namespace API {
    public class UseUnlockPartnerItemRequest : Request {

        public UseUnlockPartnerItemRequest() {
            Endpoint = "use_unlock_partner_item";
        }

        public string UnitId { get; set; }

        public override Dictionary<string, object> ToHash() {
            var param = new Dictionary<string, object>();
            param.Add("a", UnitId);
            return param;
        }
    }
}
