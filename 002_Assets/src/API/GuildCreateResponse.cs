/*
 * Parses a guild creation reply: the new guild from the hash under a and the GuildJoinableAt int
 * under b, both required.
 */
using UnityEngine;
using System.Collections.Generic;

namespace API
{
	public class GuildCreateResponse : Response
	{
		public GuildCreateResponse() {}

		public GuildResponse Guild { get; private set; }
		public int GuildJoinableAt { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);

			Guild = new GuildResponse();
			Guild.FromHash((Dictionary<string, object>)(hash["a"]));

			GuildJoinableAt = (int)(hash["b"]);
		}
	}
}
