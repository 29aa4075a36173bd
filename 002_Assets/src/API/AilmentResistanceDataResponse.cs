/*
 * Copies an icon name and a type number from a hash; both keys must be present and hold exactly a
 * string and a boxed int.
 */
using System;
using System.Collections.Generic;

namespace API
{
	public class AilmentResistanceDataResponse : Response
	{
		public string IconName { get; private set; }

		public int Type { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			this.IconName = (string)hash["a"];
			this.Type = (int)hash["b"];
		}
	}
}
