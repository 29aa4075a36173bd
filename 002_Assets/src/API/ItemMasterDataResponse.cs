/*
 * Holds a name from "b" and a parameter dictionary from "c". Params is kept as the raw untyped
 * dictionary and not parsed further.
 */
using System.Collections.Generic;

namespace API {
	public class ItemMasterDataResponse : Response {
		public ItemMasterDataResponse() {
		}
		public string Name { get; private set; }
		public Dictionary<string, object> Params { get; private set; }
		
		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			this.Name = (string)hash["b"];
			this.Params = (Dictionary<string, object>)hash["c"];
		}
	}
}
