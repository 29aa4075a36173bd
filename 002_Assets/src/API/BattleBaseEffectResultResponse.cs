/*
 * Reads a battle point from "a" when present; otherwise BattlePoint stays 0.
 */
using System.Collections.Generic;

namespace API
{
	public class BattleBaseEffectResultResponse : Response
	{
		public int BattlePoint { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			if (hash.ContainsKey("a"))
			{
				this.BattlePoint = (int)hash["a"];
			}
		}
	}
}
