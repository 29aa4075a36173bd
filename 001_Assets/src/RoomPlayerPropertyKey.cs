/*
 * Per-player room property key names; each constant's value equals its name.
 */
using UnityEngine;

public static class RoomPlayerPropertyKey
{
	public const string Id					= "Id";
	public const string Name				= "Name";
	public const string SelectedUnitIds		= "SelectedUnitIds";
	public const string IsReady				= "IsReady";
}
