/*
 * Parses a weekly bonus package for a rank: Bonuses, RankId and Title are all required here.
 * Unlike the successive-win package, Bonuses is always a new list, with one parsed row per element
 * under a.
 */
using UnityEngine;
using System.Collections.Generic;

namespace API
{
	public class GuildBattleWeeklyBonusResponse : Response
	{
		public GuildBattleWeeklyBonusResponse() {}

		public List<GuildBattleWeeklyBonusMasterDataResponse> Bonuses { get; private set; }
		public int RankId { get; private set; }
		public string Title { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);

			Bonuses = new List<GuildBattleWeeklyBonusMasterDataResponse>();
			foreach( var tmp in (List<object>)(hash["a"]) )
			{
				GuildBattleWeeklyBonusMasterDataResponse vv = new GuildBattleWeeklyBonusMasterDataResponse();
				vv.FromHash((Dictionary<string, object>)tmp);
				Bonuses.Add(vv);
			}

			RankId = (int)(hash["b"]);

			Title = (string)(hash["c"]);
		}
	}
}
