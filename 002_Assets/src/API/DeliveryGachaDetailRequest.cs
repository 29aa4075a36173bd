/*
 * Builds the "delivery_gacha_detail" request body, holding only the event id under key "a"; a new
 * dictionary is built on every call.
 */
using System.Collections.Generic;

namespace API
{
    public class DeliveryGachaDetailRequest : Request
    {
        public DeliveryGachaDetailRequest() {
            Endpoint = "delivery_gacha_detail";
        }

        public int EventId { get; set; }

        public override Dictionary<string, object> ToHash()
        {
            var hash = new Dictionary<string, object>();
            hash.Add("a", EventId);
            return hash;
        }
    }
}
