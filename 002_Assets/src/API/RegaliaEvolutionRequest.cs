/*
 * Builds the regalia_evolution payload. The material regalia id list, which is empty at
 * construction, goes under "a", and the target regalia id goes under "b".
 */
using System.Collections.Generic;

namespace API
{
	public class RegaliaEvolutionRequest : Request
	{
		public RegaliaEvolutionRequest()
		{
			Endpoint = "regalia_evolution";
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
