/*
 * Requests the details of one trade page via item_trade_page_info, sending PageId under "a".
 */
using System.Collections.Generic;

namespace API {
	public class ItemTradePageInfoRequest : Request {
		public ItemTradePageInfoRequest() {
			this.Endpoint = "item_trade_page_info";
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
