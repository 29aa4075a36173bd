/*
 * Names the guild_member_dropout endpoint; the call sends no parameters, so ToHash returns an
 * empty dictionary.
 */
using System.Collections.Generic;

namespace API
{
	public class GuildMemberDropoutRequest : Request
	{
		public GuildMemberDropoutRequest()
		{
			Endpoint = "guild_member_dropout";
		}

		public override Dictionary<string, object> ToHash()
		{
			Dictionary<string, object> hash = new Dictionary<string, object>();
			return hash;
		}
	}
}
