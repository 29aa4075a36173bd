/*
 * Parses a gacha badge entry holding the integer EndAt from key a and an Id from key b.
 */
using System.Collections.Generic;


namespace API
{
	public class GachaBadgeInfoResponse:Response
	{
		public GachaBadgeInfoResponse()
		{
		}
		public int EndAt { get; private set; }
		public int Id { get; private set; }
		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			EndAt = (int)hash["a"];
			Id = (int)hash["b"];
		}
	}
}
