/*
 * Reads one gacha draw result with the item id, its count before the draw, a first-get flag and
 * rarity, and parses the nested item master from "d".
 */
using System.Collections.Generic;

namespace API {
	public class ItemGachaResultResponse : Response {
		public ItemGachaResultResponse() {
		}
		public int BeforeCount { get; private set; }
		public int Id { get; private set; }
		public bool IsFirstGet { get; private set; }
		public ItemMasterResponse ItemMaster { get; private set; }
		public int RarityId { get; private set; }
		
		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			this.BeforeCount = (int)hash["a"];
			this.Id = (int)hash["b"];
			this.IsFirstGet = (bool)hash["c"];
			// The master is required, unlike the optional fields that ItemMasterResponse itself
			// checks for.
			this.ItemMaster = new ItemMasterResponse();
			this.ItemMaster.FromHash((Dictionary<string,object>)hash["d"]);
			this.RarityId = (int)hash["e"];
		}
	}
}
