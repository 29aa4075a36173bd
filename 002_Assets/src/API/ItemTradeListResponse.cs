/*
 * Turns the array under "a" into ItemTradeResponse objects; an empty array gives an empty list.
 */
using System.Collections.Generic;

namespace API {
	public class ItemTradeListResponse : Response {
		public ItemTradeListResponse() {
		}
		public List<ItemTradeResponse> ItemTrades { get; private set; }
		
		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			this.ItemTrades = new List<ItemTradeResponse>();
			foreach(var _item in (List<object>)hash["a"]) {
				var _itemTradeResponse3 = new ItemTradeResponse();
				_itemTradeResponse3.FromHash((Dictionary<string,object>)_item);
				this.ItemTrades.Add(_itemTradeResponse3);
			}
		}
	}
}
