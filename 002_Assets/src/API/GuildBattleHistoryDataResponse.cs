/*
 * Parses one guild battle history entry, building a GuildBattleHistoryGuildDataResponse for each
 * side from the nested hashes under a and c, plus a Result code and a Title.
 */
using UnityEngine;
using System.Collections.Generic;

namespace API
{
	public class GuildBattleHistoryDataResponse : Response
	{
		public GuildBattleHistoryDataResponse() {}

		public GuildBattleHistoryGuildDataResponse EnemyGuild { get; private set; }
		public int Result { get; private set; }
		public GuildBattleHistoryGuildDataResponse SelfGuild { get; private set; }
		public string Title { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);

			EnemyGuild = new GuildBattleHistoryGuildDataResponse();
			EnemyGuild.FromHash((Dictionary<string, object>)(hash["a"]));

			// Every key here is required, and the casts need an exact boxed int or string.
			Result = (int)(hash["b"]);

			SelfGuild = new GuildBattleHistoryGuildDataResponse();
			SelfGuild.FromHash((Dictionary<string, object>)(hash["c"]));

			Title = (string)(hash["d"]);
		}
	}
}
