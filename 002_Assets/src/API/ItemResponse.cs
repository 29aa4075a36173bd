/*
 * Reads an owned item with count, id, type and nested ItemMasterDataResponse from "c"; UsedCount
 * is optional.
 */
using System;
using System.Collections.Generic;

namespace API {
	public class ItemResponse : Response {
		public ItemResponse() {
		}
		public int Count { get; private set; }
		public int Id { get; private set; }
		public ItemMasterDataResponse Master { get; private set; }
		public string Type { get; private set; }
		public int UsedCount { get; private set; }
		
		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			this.Count = (int)hash["a"];
			this.Id = (int)hash["b"];
			this.Master = new ItemMasterDataResponse();
			this.Master.FromHash((Dictionary<string,object>)hash["c"]);
			this.Type = (string)hash["d"];
			// With no "e", UsedCount stays 0; for example, a hash holding only "a" to "d" gives
			// UsedCount 0.
			if(hash.ContainsKey("e")) {
			this.UsedCount = (int)hash["e"];
			}
		}
	}
}
