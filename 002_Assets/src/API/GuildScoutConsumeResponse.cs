/*
 * Reads the required boolean under a into Result after the base Response parsing.
 */
using UnityEngine;
using System.Collections.Generic;

namespace API
{
	public class GuildScoutConsumeResponse : Response
	{
		public GuildScoutConsumeResponse() {}

		public bool Result { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);

			Result = (bool)(hash["a"]);
		}
	}
}
