/*
 * Parses the outcome of a guild master change: the updated guild from the nested hash under a and
 * the member list under b, each element parsed into its own GuildMemberResponse. Both keys are
 * required.
 */
using UnityEngine;
using System.Collections.Generic;

namespace API
{
	public class GuildChangeMasterResponse : Response
	{
		public GuildChangeMasterResponse() {}

		public GuildResponse Guild { get; private set; }
		public List<GuildMemberResponse> Members { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);

			Guild = new GuildResponse();
			Guild.FromHash((Dictionary<string, object>)(hash["a"]));

			Members = new List<GuildMemberResponse>();
			foreach( var tmp in (List<object>)(hash["b"]) )
			{
				GuildMemberResponse vv = new GuildMemberResponse();
				vv.FromHash((Dictionary<string, object>)tmp);
				Members.Add(vv);
			}
		}
	}
}
