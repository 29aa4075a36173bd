/*
 * Parses a successive-win bonus package: a list of bonus rows, the win count it applies to and a
 * Title. All three keys are optional, so a hash with none of them leaves Bonuses null,
 * SuccessiveWinCount 0 and Title null.
 */
using UnityEngine;
using System.Collections.Generic;

namespace API
{
	public class GuildBattleSuccessiveBonusResponse : Response
	{
		public GuildBattleSuccessiveBonusResponse() {}

		public List<GuildBattleSuccessiveBonusMasterDataResponse> Bonuses { get; private set; }
		public int SuccessiveWinCount { get; private set; }
		public string Title { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);

			if( hash.ContainsKey("a") )
			{
				// Each element under a is parsed into its own master row, keeping the list order.
				Bonuses = new List<GuildBattleSuccessiveBonusMasterDataResponse>();
				foreach( var tmp in (List<object>)(hash["a"]) )
				{
					GuildBattleSuccessiveBonusMasterDataResponse vv = new GuildBattleSuccessiveBonusMasterDataResponse();
					vv.FromHash((Dictionary<string, object>)tmp);
					Bonuses.Add(vv);
				}
			}

			if( hash.ContainsKey("b") )
				SuccessiveWinCount = (int)(hash["b"]);

			if( hash.ContainsKey("c") )
				Title = (string)(hash["c"]);
		}
	}
}
