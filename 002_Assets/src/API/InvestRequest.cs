/*
 * Sends an investment to the invest endpoint: FacilityId under "a" and the amount Value under "b",
 * both always added.
 */
using System.Collections.Generic;

namespace API {
	public class InvestRequest : Request {
		public InvestRequest() {
			this.Endpoint = "invest";
		}
		
		public int FacilityId { get; set; }
		public int Value { get; set; }
		
		public override Dictionary<string, object> ToHash() 
		{
			Dictionary<string, object> hash = new Dictionary<string, object>();
			hash.Add("a", this.FacilityId);
			hash.Add("b", this.Value);
			return hash;
		}
	}
}
