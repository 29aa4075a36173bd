/*
 * Reads a regalia rarity's id and composite cost coefficient.
 */
using System.Collections.Generic;

namespace API
{
	public class RegaliaRarityResponse : Response
	{
		public RegaliaRarityResponse()
		{
		}

		public float CompositeCostCoef { get; private set; }

		public int Id { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			// Unboxing needs exactly a boxed float; a double under "a" throws
			// InvalidCastException.
			CompositeCostCoef = (float)hash["a"];
			Id = (int)hash["b"];
		}
	}
}
