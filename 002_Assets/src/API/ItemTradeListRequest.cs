/*
 * Requests the trades on one page via item_trade_list, sending PageId under "a".
 */
using System.Collections.Generic;

namespace API {
	public class ItemTradeListRequest : Request {
		public ItemTradeListRequest() {
			this.Endpoint = "item_trade_list";
		}
		
		public int PageId { get; set; }
		
		public override Dictionary<string, object> ToHash() 
		{
			Dictionary<string, object> hash = new Dictionary<string, object>();
			hash.Add("a", this.PageId);
			return hash;
		}
	}
}
