/*
 * Reads one regalia effect: a raw parameter dictionary kept as given, plus integer target and
 * timing ids. All three keys are required.
 */
using System.Collections.Generic;

namespace API
{
	public class RegaliaEffectResponse : Response
	{
		public RegaliaEffectResponse() : base() { }

		public Dictionary<string, object> ParamMap { get; private set; }
		public int TargetId { get; private set; }
		public int TimingId { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			ParamMap = (Dictionary<string, object>)hash["a"];
			TargetId = (int)hash["b"];
			TimingId = (int)hash["c"];
		}
	}
}
