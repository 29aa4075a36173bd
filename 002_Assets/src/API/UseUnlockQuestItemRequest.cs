/*
 * Packs the int AreaId under "a" for the use_unlock_quest_item call. An AreaId left unset goes out
 * as 0.
 */
using System.Collections.Generic;

namespace API {
    public class UseUnlockQuestItemRequest : Request {

        public UseUnlockQuestItemRequest() {
            Endpoint = "use_unlock_quest_item";
        }

        public int AreaId { get; set; }

        public override Dictionary<string, object> ToHash() {
            var param = new Dictionary<string, object>();
            param.Add("a", AreaId);
            return param;
        }
    }
}
