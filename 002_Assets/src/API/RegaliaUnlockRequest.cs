/*
 * Builds the "regalia_unlock" request, placing UnitId under key "a"; a null UnitId goes into the
 * hash as null.
 */
using System.Collections.Generic;

namespace API
{
	public class RegaliaUnlockRequest : Request
	{
		public RegaliaUnlockRequest()
		{
			Endpoint = "regalia_unlock";
		}

		public string UnitId { get; set; }

		public override Dictionary<string, object> ToHash()
		{
			return new Dictionary<string, object>
			{
				{
					"a",
					UnitId
				}
			};
		}
	}
}
