/*
 * Reads AmountOfMonth from key a, then converts each dictionary in the list under key b into a
 * LunaStoneResponse, keeping the list's order.
 */
namespace API
{
	using System.Collections.Generic;

	public class PurchaseInfoResponse : Response
	{
		public PurchaseInfoResponse()
		{
		}

		public int AmountOfMonth { get; private set; }
		public List<LunaStoneResponse> LunaStones { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			AmountOfMonth = (int)hash["a"];
			LunaStones = new List<LunaStoneResponse>();
			foreach (Dictionary<string, object> item in (List<object>)hash["b"])
			{
				var val = new LunaStoneResponse();
				val.FromHash(item);
				LunaStones.Add(val);
			}
		}
	}
}
