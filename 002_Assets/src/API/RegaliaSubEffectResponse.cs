/*
 * Reads a regalia sub-effect's id from "a" and keeps its parameters under "b" as an uninterpreted
 * dictionary; both keys are required.
 */
using System.Collections.Generic;

namespace API
{
	public class RegaliaSubEffectResponse : Response
	{
		public RegaliaSubEffectResponse()
		{
		}

		public int Id { get; private set; }

		public Dictionary<string, object> ParamMap { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			Id = (int)hash["a"];
			ParamMap = (Dictionary<string, object>)hash["b"];
		}
	}
}
