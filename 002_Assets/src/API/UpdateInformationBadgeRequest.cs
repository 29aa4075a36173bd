/*
 * Takes no parameters. ToHash returns an empty dictionary, so the endpoint name alone identifies
 * the call.
 */
using System.Collections.Generic;

namespace API {
    public class UpdateInformationBadgeRequest : Request {

        public UpdateInformationBadgeRequest() {
            Endpoint = "update_information_badge";
        }

        public override Dictionary<string, object> ToHash() {
            var param = new Dictionary<string, object>();
            return param;
        }
    }
}
