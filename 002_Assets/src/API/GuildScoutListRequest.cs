/*
 * Builds the guild_scout_list call, sending PlayStyle under a and Rank under b; unset values are
 * sent as 0.
 */
using System.Collections.Generic;

namespace API
{
	public class GuildScoutListRequest : Request
	{
		public GuildScoutListRequest()
		{
			Endpoint = "guild_scout_list";
		}

		public int PlayStyle { get; set; }
		public int Rank { get; set; }

		public override Dictionary<string, object> ToHash()
		{
			Dictionary<string, object> hash = new Dictionary<string, object>();
			hash.Add("a", (int)PlayStyle);
			hash.Add("b", (int)Rank);
			return hash;
		}
	}
}
