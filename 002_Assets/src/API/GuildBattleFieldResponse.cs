/*
 * Fills a guild battle field record from a parsed hash: the base Response parsing runs first, then
 * each key is unboxed into a read-only property. Required keys c, d, h, i, j and k throw
 * KeyNotFoundException when missing.
 */
using UnityEngine;
using System.Collections.Generic;

namespace API
{
	public class GuildBattleFieldResponse : Response
	{
		public GuildBattleFieldResponse() {}

		public int BattleBeginAt { get; private set; }
		public int BattleEndAt { get; private set; }
		public int BeginAt { get; private set; }
		public int EndAt { get; private set; }
		public int EnemyGameCount { get; private set; }
		public GuildResponse EnemyGuild { get; private set; }
		public int EnemyWinCount { get; private set; }
		public int Id { get; private set; }
		public bool IsBattle { get; private set; }
		public bool IsFinished { get; private set; }
		public bool IsMatching { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);

			// Optional ints under a, b, e and g stay 0 when their key is absent.
			if( hash.ContainsKey("a") )
				BattleBeginAt = (int)(hash["a"]);

			if( hash.ContainsKey("b") )
				BattleEndAt = (int)(hash["b"]);

			BeginAt = (int)(hash["c"]);

			EndAt = (int)(hash["d"]);

			if( hash.ContainsKey("e") )
				EnemyGameCount = (int)(hash["e"]);

			// EnemyGuild stays null unless f is present; its nested hash is parsed by a fresh
			// GuildResponse.
			if( hash.ContainsKey("f") )
			{
				EnemyGuild = new GuildResponse();
				EnemyGuild.FromHash((Dictionary<string, object>)(hash["f"]));
			}

			if( hash.ContainsKey("g") )
				EnemyWinCount = (int)(hash["g"]);

			Id = (int)(hash["h"]);

			IsBattle = (bool)(hash["i"]);

			IsFinished = (bool)(hash["j"]);

			IsMatching = (bool)(hash["k"]);
		}
	}
}
