/*
 * Reads an effect's format string from "a" and its parameter id from "b"; both keys are required.
 */
using System.Collections.Generic;

namespace API
{
	public class RegaliaEffectMasterDataResponse : Response
	{
		public RegaliaEffectMasterDataResponse() : base() { }

		public string EffectFormat { get; private set; }
		public int EffectParamId { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			EffectFormat = (string)hash["a"];
			EffectParamId = (int)hash["b"];
		}
	}
}
