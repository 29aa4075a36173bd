/*
 * Turns the array under "a" into ItemResponse objects, each of which parses its own master data
 * and counts.
 */
using System.Collections.Generic;

namespace API {
	public class ItemListResponse : Response {
		public ItemListResponse() {
		}
		public List<ItemResponse> Items { get; private set; }
		
		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			this.Items = new List<ItemResponse>();
			foreach(var _item in (List<object>)hash["a"]) {
				var _itemResponse3 = new ItemResponse();
				_itemResponse3.FromHash((Dictionary<string,object>)_item);
				this.Items.Add(_itemResponse3);
			}
		}
	}
}
