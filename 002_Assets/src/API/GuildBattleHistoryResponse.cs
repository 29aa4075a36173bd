/*
 * Parses a guild's battle history summary: win, draw and loss counts, rank, MaxGr and a list of
 * past battles. Each element under c is cast to a hash and parsed into its own
 * GuildBattleHistoryDataResponse, keeping the list order.
 */
using UnityEngine;
using System.Collections.Generic;

namespace API
{
	public class GuildBattleHistoryResponse : Response
	{
		public GuildBattleHistoryResponse() {}

		public int CurrentSuccessiveWinCount { get; private set; }
		public int DrawCount { get; private set; }
		public int GuildId { get; private set; }
		public List<GuildBattleHistoryDataResponse> History { get; private set; }
		public int LoseCount { get; private set; }
		public int MaxGr { get; private set; }
		public int MaxSuccessiveWinCount { get; private set; }
		public int RankId { get; private set; }
		public string RankName { get; private set; }
		public int WinCount { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);

			// The successive-win keys i and j are optional and leave 0 when absent; the other keys
			// are required.
			if( hash.ContainsKey("i") )
				CurrentSuccessiveWinCount = (int)(hash["i"]);

			DrawCount = (int)(hash["a"]);

			GuildId = (int)(hash["b"]);

			// History is always a new list, and it is empty when c holds an empty list.
			History = new List<GuildBattleHistoryDataResponse>();
			foreach( var tmp in (List<object>)(hash["c"]) )
			{
				GuildBattleHistoryDataResponse vv = new GuildBattleHistoryDataResponse();
				vv.FromHash((Dictionary<string, object>)tmp);
				History.Add(vv);
			}

			LoseCount = (int)(hash["d"]);

			MaxGr = (int)(hash["e"]);

			if( hash.ContainsKey("j") )
				MaxSuccessiveWinCount = (int)(hash["j"]);

			RankId = (int)(hash["f"]);

			RankName = (string)(hash["g"]);

			WinCount = (int)(hash["h"]);
		}
	}
}
