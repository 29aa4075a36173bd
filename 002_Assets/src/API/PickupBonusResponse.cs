/*
 * Reads a pickup bonus's description, event id and item id from keys a to c, then parses the
 * dictionary under key d into a new UnitMasterDataResponse.
 */
namespace API
{
	using System.Collections.Generic;

	public class PickupBonusResponse : Response
	{
		public PickupBonusResponse()
		{
		}

		public string Description { get; private set; }
		public int EventId { get; private set; }
		public int ItemId { get; private set; }
		public UnitMasterDataResponse Unit { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			Description = (string)hash["a"];
			EventId = (int)hash["b"];
			ItemId = (int)hash["c"];
			Unit = new UnitMasterDataResponse();
			Unit.FromHash((Dictionary<string, object>)hash["d"]);
		}
	}
}
