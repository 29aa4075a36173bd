/*
 * Reads up to five optional requirement fields for a play area condition. Each field is guarded by
 * ContainsKey, so any subset of keys a to e may be present.
 */
namespace API
{
	using System.Collections.Generic;

	public class PlayAreaConditionRequirementsResponse : Response
	{
		public PlayAreaConditionRequirementsResponse()
		{
		}

		public int BeginAt { get; private set; }
		public int ClearedArea { get; private set; }
		public List<object> CrossOverSeriesIds { get; private set; }
		public List<object> DayOfWeek { get; private set; }
		public List<object> SubstorySeriesIds { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			// An absent key leaves its default: BeginAt and ClearedArea stay 0, and the three
			// lists stay null, so callers must null-check the lists before iterating.
			if (hash.ContainsKey("a"))
			{
				BeginAt = (int)hash["a"];
			}
			if (hash.ContainsKey("b"))
			{
				ClearedArea = (int)hash["b"];
			}
			if (hash.ContainsKey("c"))
			{
				CrossOverSeriesIds = (List<object>)hash["c"];
			}
			if (hash.ContainsKey("d"))
			{
				DayOfWeek = (List<object>)hash["d"];
			}
			if (hash.ContainsKey("e"))
			{
				SubstorySeriesIds = (List<object>)hash["e"];
			}
		}
	}
}
