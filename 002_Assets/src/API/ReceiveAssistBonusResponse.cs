/*
 * Reads three required integers from the reply, under keys "a", "b" and "c": friend count, guest
 * count and scout point.
 */
using System.Collections.Generic;

namespace API
{
	public class ReceiveAssistBonusResponse : Response
	{
		public ReceiveAssistBonusResponse() : base() { }

		public int FriendCount { get; private set; }
		public int GuestCount { get; private set; }
		public int ScoutPoint { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			FriendCount = (int)hash["a"];
			GuestCount = (int)hash["b"];
			ScoutPoint = (int)hash["c"];
		}
	}
}
