/*
 * Reads five required integers from keys a to e: CollectZeruByLevel, Level, MotionType, ReceivedAt
 * and TillNextLevel. A missing key or a value that is not a boxed int throws.
 */
namespace API
{
	using System.Collections.Generic;

	public class PoolBonusResponse : Response
	{
		public PoolBonusResponse()
		{
		}

		public int CollectZeruByLevel { get; private set; }
		public int Level { get; private set; }
		public int MotionType { get; private set; }
		public int ReceivedAt { get; private set; }
		public int TillNextLevel { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			CollectZeruByLevel = (int)hash["a"];
			Level = (int)hash["b"];
			MotionType = (int)hash["c"];
			ReceivedAt = (int)hash["d"];
			TillNextLevel = (int)hash["e"];
		}
	}
}
