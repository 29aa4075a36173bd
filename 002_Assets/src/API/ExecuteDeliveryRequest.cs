using System.Collections.Generic;

namespace API
{
    public class ExecuteDeliveryRequest : Request
    {
        public ExecuteDeliveryRequest() {
            Endpoint = "execute_delivery";
        }

        public int Count { get; set; }
        public int EventId { get; set; }

        public override Dictionary<string, object> ToHash()
        {
            var hash = new Dictionary<string, object>();
            hash.Add("a", Count);
            hash.Add("b", EventId);
            return hash;
        }
    }
}
