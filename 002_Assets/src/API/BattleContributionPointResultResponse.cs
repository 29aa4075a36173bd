/*
 * Reads the current and gained values from "a" and "b"; the nested map under "c" is optional, and
 * Values stays null without it.
 */
using System.Collections.Generic;

namespace API
{
	public class BattleContributionPointResultResponse : Response
	{
		public int Current { get; private set; }

		public int Value { get; private set; }

		public Dictionary<string, object> Values { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			this.Current = (int)hash["a"];
			this.Value = (int)hash["b"];
			if (hash.ContainsKey("c"))
			{
				this.Values = (Dictionary<string, object>)hash["c"];
			}
		}
	}
}
