/*
 * Wraps a single guild: the required hash under a is parsed into a new GuildResponse after the
 * base parsing.
 */
using UnityEngine;
using System.Collections.Generic;

namespace API
{
	public class GuildDetailResponse : Response
	{
		public GuildDetailResponse() {}

		public GuildResponse Guild { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);

			Guild = new GuildResponse();
			Guild.FromHash((Dictionary<string, object>)(hash["a"]));
		}
	}
}
