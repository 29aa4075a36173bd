using System.Collections.Generic;

namespace API
{
    public class ExecuteItemTradeResponse : Response
    {
        public List<ItemTradeResponse> ItemTrades { get; private set; }
        public List<ItemResponse> Items { get; private set; }
        public List<object> Messages { get; private set; }

        public override void FromHash(Dictionary<string, object> hash)
        {
            base.FromHash(hash);
            this.ItemTrades = new List<ItemTradeResponse>();
            foreach (var item in (List<object>)hash["a"]) {
                var itemTradesItem = new ItemTradeResponse();
                itemTradesItem.FromHash((Dictionary<string, object>)item);
                this.ItemTrades.Add(itemTradesItem);
            }
            this.Items = new List<ItemResponse>();
            foreach (var item in (List<object>)hash["b"]) {
                var itemsItem = new ItemResponse();
                itemsItem.FromHash((Dictionary<string, object>)item);
                this.Items.Add(itemsItem);
            }
            this.Messages = (List<object>)hash["c"];
        }
    }
}
