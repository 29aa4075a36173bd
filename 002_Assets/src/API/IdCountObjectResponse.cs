/*
 * Holds an id and count pair, reading Count from "a" and Id from "b"; a missing key throws.
 */
using System.Collections.Generic;

namespace API {
	public class IdCountObjectResponse : Response {
		public IdCountObjectResponse() {
		}
		public int Count { get; private set; }
		public int Id { get; private set; }
		
		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			this.Count = (int)hash["a"];
			this.Id = (int)hash["b"];
		}
	}
}
