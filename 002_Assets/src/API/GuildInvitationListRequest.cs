/*
 * Names the guild_invitation_list endpoint; there are no parameters, so ToHash returns a new empty
 * dictionary.
 */
using System.Collections.Generic;

namespace API
{
	public class GuildInvitationListRequest : Request
	{
		public GuildInvitationListRequest()
		{
			Endpoint = "guild_invitation_list";
		}

		public override Dictionary<string, object> ToHash()
		{
			Dictionary<string, object> hash = new Dictionary<string, object>();
			return hash;
		}
	}
}
