/*
 * Reads one trade page: the required Id, Name and tab array, plus optional balloon and description
 * texts.
 */
using System.Collections.Generic;

namespace API {
	public class ItemTradePageResponse : Response {
		public ItemTradePageResponse() {
		}
		public string BalloonText { get; private set; }
		public int Id { get; private set; }
		public string Name { get; private set; }
		public string PageDescription { get; private set; }
		public List<TabResponse> Tabs { get; private set; }
		
		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			// BalloonText and PageDescription stay null when "d" or "e" is missing, so callers
			// should not assume a string.
			if(hash.ContainsKey("d")) {
			this.BalloonText = (string)hash["d"];
			}
			this.Id = (int)hash["a"];
			this.Name = (string)hash["b"];
			if(hash.ContainsKey("e")) {
			this.PageDescription = (string)hash["e"];
			}
			// Each element of "c" becomes a TabResponse in order; "c" is required even when the
			// page has no tabs.
			this.Tabs = new List<TabResponse>();
			foreach(var _item in (List<object>)hash["c"]) {
				var _tabResponse5 = new TabResponse();
				_tabResponse5.FromHash((Dictionary<string,object>)_item);
				this.Tabs.Add(_tabResponse5);
			}
		}
	}
}
