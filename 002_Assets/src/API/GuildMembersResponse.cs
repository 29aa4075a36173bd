/*
 * Parses a guild member list from the required key a, giving one GuildMemberResponse per element
 * in list order; Members is never null after parsing.
 */
using UnityEngine;
using System.Collections.Generic;

namespace API
{
	public class GuildMembersResponse : Response
	{
		public GuildMembersResponse() {}

		public List<GuildMemberResponse> Members { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);

			Members = new List<GuildMemberResponse>();
			foreach( var tmp in (List<object>)(hash["a"]) )
			{
				GuildMemberResponse vv = new GuildMemberResponse();
				vv.FromHash((Dictionary<string, object>)tmp);
				Members.Add(vv);
			}
		}
	}
}
