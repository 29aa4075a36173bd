/*
 * Packs ItemId under "b" and UnitId under "a" for use_unit_exceed_limit_item. Here the letters do
 * not follow the property order, and both values are always written.
 */
using System.Collections.Generic;

namespace API {
    public class UseUnitExceedLimitItemRequest : Request {

        public UseUnitExceedLimitItemRequest() {
            Endpoint = "use_unit_exceed_limit_item";
        }

        public int ItemId { get; set; }
        public string UnitId { get; set; }

        public override Dictionary<string, object> ToHash() {
            var param = new Dictionary<string, object>();
            param.Add("b", ItemId);
            param.Add("a", UnitId);
            return param;
        }
    }
}
