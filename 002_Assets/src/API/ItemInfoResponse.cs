/*
 * Reads an item count, id and type string from keys "a", "b" and "c"; every key is required, and a
 * wrong type throws on unboxing.
 */
using System;
using System.Collections.Generic;

namespace API {
	public class ItemInfoResponse : Response {
		public ItemInfoResponse() {
		}
		public int Count { get; private set; }
		public int Id { get; private set; }
		public string Type { get; private set; }
		
		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			this.Count = (int)hash["a"];
			this.Id = (int)hash["b"];
			this.Type = (string)hash["c"];
		}
	}
}
