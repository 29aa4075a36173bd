/*
 * Builds the body for the "common" endpoint, with the client version under key "a" and the server
 * version under "b"; null strings are added as null values.
 */
using System.Collections.Generic;

namespace API
{
    public class CommonRequest : Request
    {
        public CommonRequest() {
            Endpoint = "common";
        }

        public string ClientVersion { get; set; }
        public string ServerVersion { get; set; }

        public override Dictionary<string, object> ToHash()
        {
            var hash = new Dictionary<string, object>();
            hash.Add("a", ClientVersion);
            hash.Add("b", ServerVersion);
            return hash;
        }
    }
}
