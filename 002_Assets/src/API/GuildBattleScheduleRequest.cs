/*
 * Points at the guild_battle_schedule endpoint and sends no parameters, so ToHash returns a fresh
 * empty dictionary on each call.
 */
using System.Collections.Generic;

namespace API
{
	public class GuildBattleScheduleRequest : Request
	{
		public GuildBattleScheduleRequest()
		{
			Endpoint = "guild_battle_schedule";
		}

		public override Dictionary<string, object> ToHash()
		{
			Dictionary<string, object> hash = new Dictionary<string, object>();
			return hash;
		}
	}
}
