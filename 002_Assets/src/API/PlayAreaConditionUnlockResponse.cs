/*
 * Reads an optional count, item id and name from keys a, b and c. A missing key leaves 0 for the
 * integers and null for Name.
 */
namespace API
{
	using System.Collections.Generic;

	public class PlayAreaConditionUnlockResponse : Response
	{
		public PlayAreaConditionUnlockResponse()
		{
		}

		public int Count { get; private set; }
		public int ItemId { get; private set; }
		public string Name { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			if (hash.ContainsKey("a"))
			{
				Count = (int)hash["a"];
			}
			if (hash.ContainsKey("b"))
			{
				ItemId = (int)hash["b"];
			}
			if (hash.ContainsKey("c"))
			{
				Name = (string)hash["c"];
			}
		}
	}
}
