/*
 * Defines the campaign list request, which takes no parameters, sends an empty hash and targets
 * the "campaign_list" endpoint set in its constructor.
 */
using System.Collections.Generic;

namespace API {
    public class CampaignListRequest: Request {
        public override System.Collections.Generic.Dictionary<string, object> ToHash()
        {
            var ret = new System.Collections.Generic.Dictionary<string, object>();
            return ret;
        }

        public CampaignListRequest() {
            Endpoint = "campaign_list";
        }
    }
}
