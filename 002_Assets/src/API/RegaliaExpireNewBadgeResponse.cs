/*
 * Stores the required "a" list from the reply as it is, without converting its untyped elements.
 */
using System.Collections.Generic;

namespace API
{
	public class RegaliaExpireNewBadgeResponse : Response
	{
		public RegaliaExpireNewBadgeResponse() : base() { }

		public List<object> UpdateRegaliaIds { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			UpdateRegaliaIds = (List<object>)hash["a"];
		}
	}
}
