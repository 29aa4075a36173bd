/*
 * Unpacks the caller's ranking position. Point, rank and next request time are required, while the
 * caution, percentile data, next border and tier are optional.
 */
using System.Collections.Generic;

namespace API
{
	public class RankingPointResponse : Response
	{
		public RankingPointResponse() : base() { }

		public string Caution { get; private set; }
		public bool IsPercentile { get; private set; }
		public int NextBorderPoint { get; private set; }
		public int NextRequestAt { get; private set; }
		public float Percentile { get; private set; }
		public int Point { get; private set; }
		public int Rank { get; private set; }
		public int TierId { get; private set; }
		public string TierName { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			// Any guarded key left out of the reply keeps its property at the default value: null
			// for strings, false for the flag, and zero for numbers.
			if (hash.ContainsKey("i")) {
				Caution = (string)hash["i"];
			}
			if (hash.ContainsKey("d")) {
				IsPercentile = (bool)hash["d"];
			}
			if (hash.ContainsKey("e")) {
				NextBorderPoint = (int)hash["e"];
			}
			// The required keys "a", "b" and "c" throw KeyNotFoundException if they are missing.
			NextRequestAt = (int)hash["a"];
			if (hash.ContainsKey("f")) {
				Percentile = (float)hash["f"];
			}
			Point = (int)hash["b"];
			Rank = (int)hash["c"];
			if (hash.ContainsKey("g")) {
				TierId = (int)hash["g"];
			}
			if (hash.ContainsKey("h")) {
				TierName = (string)hash["h"];
			}
		}
	}
}
