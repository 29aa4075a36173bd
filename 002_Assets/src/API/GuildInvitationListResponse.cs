/*
 * Parses the invitation list under the required key a, turning each element into a
 * GuildInvitationInformationResponse; Guilds is always a new list, empty when an empty list
 * arrives.
 */
using UnityEngine;
using System.Collections.Generic;

namespace API
{
	public class GuildInvitationListResponse : Response
	{
		public GuildInvitationListResponse() {}

		public List<GuildInvitationInformationResponse> Guilds { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);

			Guilds = new List<GuildInvitationInformationResponse>();
			foreach( var tmp in (List<object>)(hash["a"]) )
			{
				GuildInvitationInformationResponse vv = new GuildInvitationInformationResponse();
				vv.FromHash((Dictionary<string, object>)tmp);
				Guilds.Add(vv);
			}
		}
	}
}
