/*
 * Reads optional attribute, group, realm and required-series fields, each only when its key
 * exists. Missing integers stay 0 and the list stays null.
 */
namespace API
{
	using System.Collections.Generic;

	public class PlayStageConditionRequirementsResponse : Response
	{
		public PlayStageConditionRequirementsResponse()
		{
		}

		public int AttributeId { get; private set; }
		public int GroupId { get; private set; }
		public int RealmId { get; private set; }
		public List<object> RequiredSeriesIds { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			if (hash.ContainsKey("a"))
			{
				AttributeId = (int)hash["a"];
			}
			// Key d maps to GroupId and key b to RealmId, which is out of step with the property
			// order.
			if (hash.ContainsKey("d"))
			{
				GroupId = (int)hash["d"];
			}
			if (hash.ContainsKey("b"))
			{
				RealmId = (int)hash["b"];
			}
			if (hash.ContainsKey("c"))
			{
				RequiredSeriesIds = (List<object>)hash["c"];
			}
		}
	}
}
