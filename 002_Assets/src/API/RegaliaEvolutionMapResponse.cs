/*
 * Unpacks one evolution option: its cost and resulting regalia id, plus optional item and regalia
 * id lists.
 */
using System.Collections.Generic;

namespace API
{
	public class RegaliaEvolutionMapResponse : Response
	{
		public RegaliaEvolutionMapResponse() : base() { }

		public int Cost { get; private set; }
		public int EvolutionRegaliaId { get; private set; }
		public List<ItemResponse> Items { get; private set; }
		public List<object> RegaliaIds { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			Cost = (int)hash["a"];
			EvolutionRegaliaId = (int)hash["b"];
			// Items and RegaliaIds each stay null when their key is missing; "a" and "b" are
			// required.
			if (hash.ContainsKey("c")) {
				Items = new List<ItemResponse>();
				foreach (Dictionary<string, object> entry in (List<object>)hash["c"]) {
					var value = new ItemResponse();
					value.FromHash(entry);
					Items.Add(value);
				}
			}
			if (hash.ContainsKey("d")) {
				RegaliaIds = (List<object>)hash["d"];
			}
		}
	}
}
