using System.Collections.Generic;

namespace API
{
    public class ExecuteItemTradeRequest : Request
    {
        public ExecuteItemTradeRequest() {
            Endpoint = "execute_item_trade";
        }

        public int Count { get; set; }
        public bool IsPrimary { get; set; }
        public int ItemTradeId { get; set; }
        public int PageId { get; set; }

        public override Dictionary<string, object> ToHash()
        {
            var hash = new Dictionary<string, object>();
            hash.Add("a", Count);
            hash.Add("b", IsPrimary);
            hash.Add("c", ItemTradeId);
            hash.Add("d", PageId);
            return hash;
        }
    }
}
