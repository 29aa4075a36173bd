/*
 * Parses one scheduled guild battle entry; all five keys a to e are required, and BattleId is read
 * as a string while the other values are unboxed ints.
 */
using UnityEngine;
using System.Collections.Generic;

namespace API
{
	public class GuildBattleJoinedShedulesResponse : Response
	{
		public GuildBattleJoinedShedulesResponse() {}

		public int BattleBeginAt { get; private set; }
		public int BattleEndAt { get; private set; }
		public string BattleId { get; private set; }
		public int EnemyGuildId { get; private set; }
		public int Id { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);

			BattleBeginAt = (int)(hash["a"]);

			BattleEndAt = (int)(hash["b"]);

			BattleId = (string)(hash["c"]);

			EnemyGuildId = (int)(hash["d"]);

			Id = (int)(hash["e"]);
		}
	}
}
