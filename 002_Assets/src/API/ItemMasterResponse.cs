/*
 * Reads an item master record. Id, Name and TypeId are required; ChildMasterId and Params are
 * optional.
 */
using System.Collections.Generic;

namespace API {
	public class ItemMasterResponse : Response {
		public ItemMasterResponse() {
		}
		public int ChildMasterId { get; private set; }
		public int Id { get; private set; }
		public string Name { get; private set; }
		public Dictionary<string, object> Params { get; private set; }
		public int TypeId { get; private set; }
		
		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			// A missing "a" leaves ChildMasterId at 0, and a missing "e" leaves Params null, so a
			// 0 cannot be told apart from an absent value.
			if(hash.ContainsKey("a")) {
			this.ChildMasterId = (int)hash["a"];
			}
			this.Id = (int)hash["b"];
			this.Name = (string)hash["c"];
			if(hash.ContainsKey("e")) {
			this.Params = (Dictionary<string, object>)hash["e"];
			}
			this.TypeId = (int)hash["d"];
		}
	}
}
