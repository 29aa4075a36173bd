/*
 * Wraps the reply of item_trade_page_info, parsing the required page record under "a" into an
 * ItemTradePageResponse.
 */
using System.Collections.Generic;

namespace API {
	public class ItemTradePageInfoResponse : Response {
		public ItemTradePageInfoResponse() {
		}
		public ItemTradePageResponse ItemTradePage { get; private set; }
		
		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			this.ItemTradePage = new ItemTradePageResponse();
			this.ItemTradePage.FromHash((Dictionary<string,object>)hash["a"]);
		}
	}
}
