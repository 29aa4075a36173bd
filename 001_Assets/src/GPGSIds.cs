/*
 * Holds one constant string used as a leaderboard identifier.
 */
using UnityEngine;
public static class GPGSIds
{
	public const string leaderboard_ = "LEADERBOARD_ID_PLACEHOLDER";
}
