/*
 * Holds counters and flags read from one server hash: free gacha availability and enabled gacha
 * ids, friend and guild counts with their checked-at values, information and mission flags, and
 * the present and start dash achievement counts. Every key from "a" to "o" is required.
 */
using System.Collections.Generic;

namespace API
{
	public class BadgeResponse : Response
	{
		public bool CanGachaFree { get; private set; }

		public List<object> EnableGachaIds { get; private set; }

		public bool FreeReleasedGacha { get; private set; }

		public int FriendApplicationCheckedAt { get; private set; }

		public int GuildInvitationCheckedAt { get; private set; }

		public int GuildMemberCheckedAt { get; private set; }

		public int GuildSubscriptionCheckedAt { get; private set; }

		public bool IsNewInformation { get; private set; }

		public bool IsNotifyMission { get; private set; }

		public int NewFriendApplicationCount { get; private set; }

		public int NewGuildInvitationCount { get; private set; }

		public int NewGuildMemberCount { get; private set; }

		public int NewGuildSubscriptionCount { get; private set; }

		public int PresentCount { get; private set; }

		public int StartDashAchievementCount { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			this.CanGachaFree = (bool)hash["a"];
			// Keys are not in property order: "n" and "o" are read before "b", so match by letter,
			// not by position, when editing.
			this.EnableGachaIds = (List<object>)hash["n"];
			this.FreeReleasedGacha = (bool)hash["o"];
			// The checked-at values are read as plain ints; a boxed long or any other type throws
			// InvalidCastException.
			this.FriendApplicationCheckedAt = (int)hash["b"];
			this.GuildInvitationCheckedAt = (int)hash["c"];
			this.GuildMemberCheckedAt = (int)hash["d"];
			this.GuildSubscriptionCheckedAt = (int)hash["e"];
			this.IsNewInformation = (bool)hash["f"];
			this.IsNotifyMission = (bool)hash["g"];
			this.NewFriendApplicationCount = (int)hash["h"];
			this.NewGuildInvitationCount = (int)hash["i"];
			this.NewGuildMemberCount = (int)hash["j"];
			this.NewGuildSubscriptionCount = (int)hash["k"];
			this.PresentCount = (int)hash["l"];
			this.StartDashAchievementCount = (int)hash["m"];
		}
	}
}
