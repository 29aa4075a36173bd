/*
 * Builds the regalia_evolve_simulate payload with the same shape as the evolution request:
 * material regalia ids under "a" and the target regalia id under "b".
 */
using System.Collections.Generic;

namespace API
{
	public class RegaliaEvolveSimulateRequest : Request
	{
		public RegaliaEvolveSimulateRequest()
		{
			Endpoint = "regalia_evolve_simulate";
			MaterialRegaliaIds = new List<object>();
		}

		public List<object> MaterialRegaliaIds { get; set; }
		public string RegaliaId { get; set; }

		public override Dictionary<string, object> ToHash()
		{
			var hash = new Dictionary<string, object>();
			hash.Add("a", MaterialRegaliaIds);
			hash.Add("b", RegaliaId);
			return hash;
		}
	}
}
