/*
 * Holds one friend application: when it was applied and the applicant's PlayerInformation, built
 * either from a server response or from direct values.
 */
using System;
using UnityEngine;

public class FriendApplication
{
	public FriendApplication(API.FriendApplicationResponse response)
	{
		this.AppliedAt = TimeTools.TimeAt(response.AppliedAt);
		this.PlayerInformation = new PlayerInformation(response.PlayerInformation);
		this.Response = response;
	}

	/// <summary>
	/// Response stays null on this path.
	/// </summary>
	public FriendApplication(DateTime appliedAt, PlayerInformation info)
	{
		this.AppliedAt = appliedAt;
		this.PlayerInformation = info;
	}

	public DateTime AppliedAt { get; set; }

	public PlayerInformation PlayerInformation { get; set; }

	public API.FriendApplicationResponse Response { get; set; }
}
