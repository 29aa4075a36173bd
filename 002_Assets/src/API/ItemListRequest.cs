/*
 * Targets item_list with no parameters; ToHash builds an empty dictionary.
 */
using System.Collections.Generic;

namespace API {
	public class ItemListRequest : Request {
		public ItemListRequest() {
			this.Endpoint = "item_list";
		}
		
		
		public override Dictionary<string, object> ToHash() 
		{
			Dictionary<string, object> hash = new Dictionary<string, object>();
			return hash;
		}
	}
}
