/*
 * Reads a guild battle result: the rating change, the resulting Rating and a ResultId, each from a
 * required boxed int under a, b and c.
 */
using UnityEngine;
using System.Collections.Generic;

namespace API
{
	public class GuildBattleResultResponse : Response
	{
		public GuildBattleResultResponse() {}

		public int ChangeRating { get; private set; }
		public int Rating { get; private set; }
		public int ResultId { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);

			ChangeRating = (int)(hash["a"]);

			Rating = (int)(hash["b"]);

			ResultId = (int)(hash["c"]);
		}
	}
}
