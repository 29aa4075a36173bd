/*
 * Turns one regalia master-data record, a dictionary with single-letter keys "a" through "k", into
 * typed properties. Required keys are read directly, so a missing one throws KeyNotFoundException.
 * Keys "b", "e" and "i" are optional and leave EvolutionMap, MainEffects and Restrictions null
 * when absent. Each nested record is parsed by its own type's FromHash.
 */
using System.Collections.Generic;

namespace API
{
	public class RegaliaMasterDataResponse : Response
	{
		public RegaliaMasterDataResponse()
		{
		}

		public string Description { get; private set; }

		public RegaliaEvolutionMapResponse EvolutionMap { get; private set; }

		/// <summary>
		/// Kept as the raw dictionary; its contents are not interpreted here.
		/// </summary>
		public Dictionary<string, object> ExpMap { get; private set; }

		public int Id { get; private set; }

		public List<RegaliaEffectMasterDataResponse> MainEffects { get; private set; }

		public int MaxLevel { get; private set; }

		public string Name { get; private set; }

		public int RarityId { get; private set; }

		public List<UnitRestrictionResponse> Restrictions { get; private set; }

		public int SeriesId { get; private set; }

		public int TypeId { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			Description = (string)hash["a"];
			if (hash.ContainsKey("b"))
			{
				EvolutionMap = new RegaliaEvolutionMapResponse();
				EvolutionMap.FromHash((Dictionary<string, object>)hash["b"]);
			}
			ExpMap = (Dictionary<string, object>)hash["c"];
			// Unboxing casts need the stored value to be exactly an int; a boxed long or double
			// throws InvalidCastException.
			Id = (int)hash["d"];
			if (hash.ContainsKey("e"))
			{
				// A present but empty list yields an empty MainEffects, which differs from the
				// null left when "e" is absent.
				MainEffects = new List<RegaliaEffectMasterDataResponse>();
				foreach (object item in (List<object>)hash["e"])
				{
					RegaliaEffectMasterDataResponse regaliaEffectMasterDataResponse = new RegaliaEffectMasterDataResponse();
					regaliaEffectMasterDataResponse.FromHash((Dictionary<string, object>)item);
					MainEffects.Add(regaliaEffectMasterDataResponse);
				}
			}
			MaxLevel = (int)hash["f"];
			Name = (string)hash["g"];
			RarityId = (int)hash["h"];
			if (hash.ContainsKey("i"))
			{
				Restrictions = new List<UnitRestrictionResponse>();
				foreach (object item2 in (List<object>)hash["i"])
				{
					UnitRestrictionResponse unitRestrictionResponse = new UnitRestrictionResponse();
					unitRestrictionResponse.FromHash((Dictionary<string, object>)item2);
					Restrictions.Add(unitRestrictionResponse);
				}
			}
			SeriesId = (int)hash["j"];
			TypeId = (int)hash["k"];
		}
	}
}
