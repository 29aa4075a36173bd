/*
 * Reads an item reference: Id from "a" and the Type string from "b", both required.
 */
using System;
using System.Collections.Generic;

namespace API {
	public class ItemKeyResponse : Response {
		public ItemKeyResponse() {
		}
		public int Id { get; private set; }
		public string Type { get; private set; }
		
		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			this.Id = (int)hash["a"];
			this.Type = (string)hash["b"];
		}
	}
}
