/*
 * Reads the required boolean under a into Result after the base parsing; a missing key throws.
 */
using UnityEngine;
using System.Collections.Generic;

namespace API
{
	public class GuildCancelSubscriptionResponse : Response
	{
		public GuildCancelSubscriptionResponse() {}

		public bool Result { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);

			Result = (bool)(hash["a"]);
		}
	}
}
