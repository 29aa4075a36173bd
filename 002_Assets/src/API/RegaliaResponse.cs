/*
 * Fills a regalia item's properties from a dictionary with single-letter keys, after the base
 * Response reads its own part. Nested effect entries and the optional master data are each built
 * by their own FromHash.
 */
using System.Collections.Generic;

namespace API
{
	public class RegaliaResponse : Response
	{
		public RegaliaResponse()
		{
		}

		public string BelongingId { get; private set; }

		public int BelongingStatus { get; private set; }

		public bool CanEvolution { get; private set; }

		public bool CanEvolutionSimulate { get; private set; }

		public int CompositeCost { get; private set; }

		public int CompositeExp { get; private set; }

		public int CreatedAt { get; private set; }

		public bool DisplayNewBadge { get; private set; }

		public int EvolutionCount { get; private set; }

		public int Exp { get; private set; }

		public string Id { get; private set; }

		public int Level { get; private set; }

		public List<RegaliaEffectResponse> MainEffects { get; private set; }

		public RegaliaMasterDataResponse Master { get; private set; }

		public int MasterId { get; private set; }

		public int QualityId { get; private set; }

		public int SellingPrice { get; private set; }

		public int TotalExp { get; private set; }

		/// <summary>
		/// Every key except q and l must be present with exactly the cast type, or the lookup or
		/// cast throws; for example, a boxed long fails the int casts.
		/// </summary>
		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			BelongingId = (string)hash["a"];
			BelongingStatus = (int)hash["b"];
			CanEvolution = (bool)hash["c"];
			CanEvolutionSimulate = (bool)hash["r"];
			CompositeCost = (int)hash["d"];
			CompositeExp = (int)hash["e"];
			// Without q, CreatedAt keeps its previous value, which is 0 on a fresh object.
			if (hash.ContainsKey("q"))
			{
				CreatedAt = (int)hash["q"];
			}
			DisplayNewBadge = (bool)hash["f"];
			EvolutionCount = (int)hash["g"];
			Exp = (int)hash["h"];
			Id = (string)hash["i"];
			Level = (int)hash["j"];
			// The list is replaced on each call, so repeated calls don't pile up effects; each k
			// entry must itself be a dictionary.
			MainEffects = new List<RegaliaEffectResponse>();
			foreach (object item in (List<object>)hash["k"])
			{
				RegaliaEffectResponse regaliaEffectResponse = new RegaliaEffectResponse();
				regaliaEffectResponse.FromHash((Dictionary<string, object>)item);
				MainEffects.Add(regaliaEffectResponse);
			}
			// Without l, Master stays null on a fresh object.
			if (hash.ContainsKey("l"))
			{
				Master = new RegaliaMasterDataResponse();
				Master.FromHash((Dictionary<string, object>)hash["l"]);
			}
			MasterId = (int)hash["m"];
			QualityId = (int)hash["n"];
			SellingPrice = (int)hash["o"];
			TotalExp = (int)hash["p"];
		}
	}
}
