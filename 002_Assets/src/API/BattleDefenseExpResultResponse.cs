/*
 * Reads a defense experience result: current and gained values, a max combo count, the next
 * experience value, a gauge parsed from the nested hash under "b", and two optional maps.
 */
using System.Collections.Generic;

namespace API
{
	public class BattleDefenseExpResultResponse : Response
	{
		public int Current { get; private set; }

		public MinMaxGaugeResponse Gauge { get; private set; }

		public int MaxComboCount { get; private set; }

		public int NextExp { get; private set; }

		public Dictionary<string, object> Rates { get; private set; }

		public int Value { get; private set; }

		public Dictionary<string, object> Values { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			this.Current = (int)hash["a"];
			this.Gauge = new MinMaxGaugeResponse();
			this.Gauge.FromHash((Dictionary<string, object>)hash["b"]);
			this.MaxComboCount = (int)hash["c"];
			this.NextExp = (int)hash["d"];
			// Rates ("e") and Values ("g") are the only optional keys; when absent they stay null,
			// so readers must check them for null.
			if (hash.ContainsKey("e"))
			{
				this.Rates = (Dictionary<string, object>)hash["e"];
			}
			this.Value = (int)hash["f"];
			if (hash.ContainsKey("g"))
			{
				this.Values = (Dictionary<string, object>)hash["g"];
			}
		}
	}
}
