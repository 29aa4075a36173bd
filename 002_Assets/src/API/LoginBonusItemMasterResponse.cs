/*
 * Reads one reward slot of a campaign: its position BonusIndex from "a", the Count from "b" and
 * the required item master from "c".
 */
using System.Collections.Generic;

namespace API {
	public class LoginBonusItemMasterResponse : Response {
		public LoginBonusItemMasterResponse() {
		}
		public int BonusIndex { get; private set; }
		public int Count { get; private set; }
		public ItemMasterResponse Item { get; private set; }
		
		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			this.BonusIndex = (int)hash["a"];
			this.Count = (int)hash["b"];
			this.Item = new ItemMasterResponse();
			this.Item.FromHash((Dictionary<string,object>)hash["c"]);
		}
	}
}
