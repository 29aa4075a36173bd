/*
 * Packs RegistrationId under key "a" for the update_device_token call. A null RegistrationId is
 * stored as a null value, not left out.
 */
using System.Collections.Generic;

namespace API {
    public class UpdateDeviceTokenRequest : Request {

        public UpdateDeviceTokenRequest() {
            Endpoint = "update_device_token";
        }

        public string RegistrationId { get; set; }

        public override Dictionary<string, object> ToHash() {
            var param = new Dictionary<string, object>();
            param.Add("a", RegistrationId);
            return param;
        }
    }
}
