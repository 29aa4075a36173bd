/*
 * Builds the guild_scout_consume call, sending the Approval flag under a and Id under b; unset
 * values go out as false and 0.
 */
using System.Collections.Generic;

namespace API
{
	public class GuildScoutConsumeRequest : Request
	{
		public GuildScoutConsumeRequest()
		{
			Endpoint = "guild_scout_consume";
		}

		public bool Approval { get; set; }
		public int Id { get; set; }

		public override Dictionary<string, object> ToHash()
		{
			Dictionary<string, object> hash = new Dictionary<string, object>();
			hash.Add("a", (bool)Approval);
			hash.Add("b", (int)Id);
			return hash;
		}
	}
}
