/*
 * Reads one trade offer: its window (BeginAt, EndAt), page and tab placement, trade limit, and up
 * to two cost items with their counts. The received item can come as several optional master
 * records ("d", "f", "n"), each parsed only when its key is present. Integer fields are all
 * required.
 */
using System.Collections.Generic;

namespace API {
	public class ItemTradeResponse : Response {
		public ItemTradeResponse() {
		}
		public int BeginAt { get; private set; }
		public int EndAt { get; private set; }
		public int Id { get; private set; }
		public ItemMasterResponse Item { get; private set; }
		public int ItemCount { get; private set; }
		public ItemMasterDataResponse ItemMaster { get; private set; }
		public int PageId { get; private set; }
		public ItemMasterResponse PrimaryTradeItem { get; private set; }
		public int PrimaryTradeItemCount { get; private set; }
		public ItemMasterResponse SecondaryTradeItem { get; private set; }
		public int SecondaryTradeItemCount { get; private set; }
		public int TabIndex { get; private set; }
		public int TradeLimitCount { get; private set; }
		public UnitMasterDataResponse UnitMaster { get; private set; }
		
		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			this.BeginAt = (int)hash["a"];
			this.EndAt = (int)hash["b"];
			this.Id = (int)hash["c"];
			// Absent "d" leaves Item null while ItemCount from "e" is still read, so a count can
			// exist with no item record.
			if(hash.ContainsKey("d")) {
			this.Item = new ItemMasterResponse();
			this.Item.FromHash((Dictionary<string,object>)hash["d"]);
			}
			this.ItemCount = (int)hash["e"];
			if(hash.ContainsKey("f")) {
			this.ItemMaster = new ItemMasterDataResponse();
			this.ItemMaster.FromHash((Dictionary<string,object>)hash["f"]);
			}
			this.PageId = (int)hash["g"];
			// The primary and secondary trade items are each optional, but their counts under "i"
			// and "k" are required; a missing item leaves its count readable without the item.
			if(hash.ContainsKey("h")) {
			this.PrimaryTradeItem = new ItemMasterResponse();
			this.PrimaryTradeItem.FromHash((Dictionary<string,object>)hash["h"]);
			}
			this.PrimaryTradeItemCount = (int)hash["i"];
			if(hash.ContainsKey("j")) {
			this.SecondaryTradeItem = new ItemMasterResponse();
			this.SecondaryTradeItem.FromHash((Dictionary<string,object>)hash["j"]);
			}
			this.SecondaryTradeItemCount = (int)hash["k"];
			this.TabIndex = (int)hash["l"];
			this.TradeLimitCount = (int)hash["m"];
			// UnitMaster is the only nested unit record and stays null without "n".
			if(hash.ContainsKey("n")) {
			this.UnitMaster = new UnitMasterDataResponse();
			this.UnitMaster.FromHash((Dictionary<string,object>)hash["n"]);
			}
		}
	}
}
