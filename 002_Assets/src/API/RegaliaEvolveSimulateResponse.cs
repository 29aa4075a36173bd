/*
 * Parses the required "a" dictionary into a single RegaliaResponse describing the regalia as the
 * reply gives it.
 */
using System.Collections.Generic;

namespace API
{
	public class RegaliaEvolveSimulateResponse : Response
	{
		public RegaliaEvolveSimulateResponse() : base() { }

		public RegaliaResponse UpdateRegalia { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			UpdateRegalia = new RegaliaResponse();
			UpdateRegalia.FromHash((Dictionary<string, object>)hash["a"]);
		}
	}
}
