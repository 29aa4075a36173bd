/*
 * Holds notification badge state passed in through the constructor: flags, counts of new friend,
 * present and guild items, their checked-at values, and the enabled gacha ids. IsNewGuild and
 * IsNewGuildScout are worked out from the guild counts. IsGachaNew asks PrefsUtil about each
 * enabled gacha id. The ids arrive as a list of objects and are unboxed into a List<int>.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Badge
{
	public Badge(bool isNewinformation, bool isNotifyMission, int newFriendApplicationCount, int friendApplicationCheckedAt, int presentCount, bool canGachaFree, int newGuildMemberCount, int guildMemberCheckedAt, int newGuildSubscriptionCount, int guildSubscriptionCheckedAt, int newGuildInvitationCount, int guildInvitationCheckedAt, int startDashAchievementCount, List<object> enableGachaIds, bool freeReleasedGacha)
	{
		this.IsNewInformation          = isNewinformation;
		this.IsNotifyMission           = isNotifyMission;
		this.NewFriendApplicationCount = newFriendApplicationCount;
		this.FriendApplicationCheckedAt = friendApplicationCheckedAt;
		this.PresentCount              = presentCount;
		this.CanGachaFree              = canGachaFree;
		this.NewGuildMemberCount = newGuildMemberCount;
		this.GuildMemberCheckedAt = guildMemberCheckedAt;
		this.NewGuildSubscriptionCount = newGuildSubscriptionCount;
		this.GuildSubscriptionCheckedAt = guildSubscriptionCheckedAt;
		this.NewGuildInvitationCount = newGuildInvitationCount;
		this.GuildInvitationCheckedAt = guildInvitationCheckedAt;
		this.StartDashAchievementCount = startDashAchievementCount;
		this.FreeReleasedGacha         = freeReleasedGacha;
		// Runs while EnableGachaIds is still null, so it fills a fresh list; each element must be
		// a boxed int, because the (int) cast unboxes.
		this.SetEnableGachaIds(enableGachaIds);
	}

	public bool IsNewInformation { get; set; }
	public bool IsNotifyMission { get; set; }
	public int NewFriendApplicationCount { get; set; }
	public int FriendApplicationCheckedAt { get; set; }
	public int PresentCount {get; set; }
	public bool CanGachaFree { get; set; }
	public int NewGuildMemberCount { get; set; }
	public int GuildMemberCheckedAt { get; set; }
	public int NewGuildSubscriptionCount { get; set; }
	public int GuildSubscriptionCheckedAt { get; set; }
	public int NewGuildInvitationCount { get; set; }
	public int GuildInvitationCheckedAt { get; set; }
	public int StartDashAchievementCount { get; set; }
	public List<int> EnableGachaIds { get; set; }
	public bool FreeReleasedGacha { get; set; }

	public bool IsNewGuild
	{
		get
		{
			// True when any invitation, subscription or new member count is above zero.
			return (this.IsNewGuildScout || this.NewGuildMemberCount > 0);
		}
	}

	public bool IsNewGuildScout
	{
		get
		{
			return (this.NewGuildInvitationCount > 0 || this.NewGuildSubscriptionCount > 0);
		}
	}

	public bool IsGachaNew()
	{
		foreach (int gachaId in this.EnableGachaIds) {
			// Id 1 is never reported as new, whatever PrefsUtil holds for it.
			if (gachaId == 1) continue;

			if (Singleton<PrefsUtil>.Instance.IsGachaNew(gachaId)) {
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Reuses any existing list: extra items are removed from the front, the remaining slots are
	/// overwritten in order and the rest appended. With [5,6,7] and input [8,9], RemoveRange(0,1)
	/// leaves [6,7], which then become [8,9].
	/// </summary>
	private void SetEnableGachaIds(List<object> enableGachaIds)
	{
		if (this.EnableGachaIds == null) {
			this.EnableGachaIds = new List<int>(enableGachaIds.Count);
		}

		if (enableGachaIds.Count < this.EnableGachaIds.Count) {
			this.EnableGachaIds.RemoveRange(0, this.EnableGachaIds.Count - enableGachaIds.Count);
		}

		for (int i = 0; i < enableGachaIds.Count; i++) {
			if (this.EnableGachaIds.Count > i) {
				this.EnableGachaIds[i] = (int)enableGachaIds[i];
			} else {
				this.EnableGachaIds.Add((int)enableGachaIds[i]);
			}
		}
	}
}
