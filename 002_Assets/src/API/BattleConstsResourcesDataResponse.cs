/*
 * Reads two path strings, the fever path from "a" and the plain path from "b"; both are required.
 */
using System.Collections.Generic;

namespace API
{
	public class BattleConstsResourcesDataResponse : Response
	{
		public string FeverPath { get; private set; }

		public string Path { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			this.FeverPath = (string)hash["a"];
			this.Path = (string)hash["b"];
		}
	}
}
