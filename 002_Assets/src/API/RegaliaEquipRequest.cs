/*
 * Builds the regalia_equip payload, sending the regalia id list under "a" and the unit id under
 * "b". The unit id is null unless set.
 */
using System.Collections.Generic;

namespace API
{
	public class RegaliaEquipRequest : Request
	{
		public RegaliaEquipRequest()
		{
			Endpoint = "regalia_equip";
			RegaliaIds = new List<object>();
		}

		public List<object> RegaliaIds { get; set; }
		public string UnitId { get; set; }

		public override Dictionary<string, object> ToHash()
		{
			var hash = new Dictionary<string, object>();
			hash.Add("a", RegaliaIds);
			hash.Add("b", UnitId);
			return hash;
		}
	}
}
