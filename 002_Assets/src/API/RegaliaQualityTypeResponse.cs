/*
 * Reads a regalia quality type's color from "a", id from "b" and name from "c"; all three keys are
 * required.
 */
using System.Collections.Generic;

namespace API
{
	public class RegaliaQualityTypeResponse : Response
	{
		public RegaliaQualityTypeResponse()
		{
		}

		public string Color { get; private set; }

		public int Id { get; private set; }

		public string Name { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			Color = (string)hash["a"];
			Id = (int)hash["b"];
			Name = (string)hash["c"];
		}
	}
}
