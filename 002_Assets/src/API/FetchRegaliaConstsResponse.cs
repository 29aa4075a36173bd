/*
 * Parses the fetch_regalia_consts reply: a float bonus rate, an optional limit count, and lists of
 * quality types and rarities built from nested dictionaries.
 */
using System.Collections.Generic;


namespace API
{
	public class FetchRegaliaConstsResponse:Response
	{
		public FetchRegaliaConstsResponse()
		{
		}
		public float CompositeBonusRate { get; private set; }
		public int LimitCount { get; private set; }
		public List<RegaliaQualityTypeResponse> QualityTypes { get; private set; }
		public List<RegaliaRarityResponse> Rarities { get; private set; }
		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			// Unboxing to float needs a boxed float, so a boxed double or int under key a throws
			// InvalidCastException.
			CompositeBonusRate = (float)hash["a"];
			// Without key b, LimitCount stays at 0 or whatever an earlier call set.
			if (hash.ContainsKey("b"))
			{
				LimitCount = (int)hash["b"];
			}
			QualityTypes = new List<RegaliaQualityTypeResponse>();
			foreach (var qualityType in (List<object>)hash["c"])
			{
				var instance = new RegaliaQualityTypeResponse();
				instance.FromHash((Dictionary<string, object>)qualityType);
				QualityTypes.Add(instance);
			}
			Rarities = new List<RegaliaRarityResponse>();
			foreach (var rarity in (List<object>)hash["d"])
			{
				var instance = new RegaliaRarityResponse();
				instance.FromHash((Dictionary<string, object>)rarity);
				Rarities.Add(instance);
			}
		}
	}
}
