/*
 * Unpacks one ranking bonus band from a hash: its reward items, its rank and percent bounds, and
 * its tier. Every key except "g" is required.
 */
using System.Collections.Generic;

namespace API
{
	public class RankingBonusRangeResponse : Response
	{
		public RankingBonusRangeResponse() : base() { }

		public List<RewardItemResponse> Items { get; private set; }
		public float MaxPercent { get; private set; }
		public int MaxRank { get; private set; }
		public float MinPercent { get; private set; }
		public int MinRank { get; private set; }
		public int TierId { get; private set; }
		public string TierName { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			Items = new List<RewardItemResponse>();
			foreach (Dictionary<string, object> entry in (List<object>)hash["a"]) {
				var value = new RewardItemResponse();
				value.FromHash(entry);
				Items.Add(value);
			}
			// Unboxing to float throws unless the stored value is exactly a boxed float, so a
			// boxed double or int fails here.
			MaxPercent = (float)hash["b"];
			MaxRank = (int)hash["c"];
			MinPercent = (float)hash["d"];
			MinRank = (int)hash["e"];
			TierId = (int)hash["f"];
			// TierName stays null when "g" is absent.
			if (hash.ContainsKey("g")) {
				TierName = (string)hash["g"];
			}
		}
	}
}
