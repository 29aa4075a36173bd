/*
 * Fills an ailment record from a hash with keys "a" to "e"; Parameters keeps the nested dictionary
 * as it came.
 */
using System.Collections.Generic;

namespace API
{
	public class AilmentResponse : Response
	{
		public int Grade { get; private set; }

		public int Id { get; private set; }

		public Dictionary<string, object> Parameters { get; private set; }

		public int SeriesId { get; private set; }

		public int TypeId { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			// Unboxing casts need exact types: a missing key throws KeyNotFoundException, and a
			// boxed long throws InvalidCastException.
			this.Grade = (int)hash["a"];
			this.Id = (int)hash["b"];
			this.Parameters = (Dictionary<string, object>)hash["c"];
			this.SeriesId = (int)hash["d"];
			this.TypeId = (int)hash["e"];
		}
	}
}
