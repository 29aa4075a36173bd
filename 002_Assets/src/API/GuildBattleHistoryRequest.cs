/*
 * Names the guild_battle_history endpoint; ToHash returns a new empty dictionary because the call
 * takes no parameters.
 */
using System.Collections.Generic;

namespace API
{
	public class GuildBattleHistoryRequest : Request
	{
		public GuildBattleHistoryRequest()
		{
			Endpoint = "guild_battle_history";
		}

		public override Dictionary<string, object> ToHash()
		{
			Dictionary<string, object> hash = new Dictionary<string, object>();
			return hash;
		}
	}
}
