/*
 * Drives six background decorations (compass, moon, two clouds, two smoke layers) in the guild
 * battle scene. StartObjectsTween sets each one swinging back and forth along its local x axis
 * without end, using a short period in fever mode and a long one otherwise. SetActiveObjects shows
 * or hides all six together: showing happens without delay, and hiding waits 1.5 s. The pending
 * toggle is kept in switchInactiveStream, so a newer call cancels an older one that has not fired
 * yet.
 */
using System;
using UnityEngine;
using UniRx;

public class GuildBattleBackgroundObjects : MonoBehaviour
{
	[SerializeField]
	private GameObject compassObject;

	[SerializeField]
	private GameObject moonObject;

	[SerializeField]
	private GameObject cloudRightObject;

	[SerializeField]
	private GameObject cloudLeftObject;

	[SerializeField]
	private GameObject smokeRightObject;

	[SerializeField]
	private GameObject smokeLeftObject;

	/// <summary>
	/// Timer subscription from the last SetActiveObjects call; disposing it cancels a toggle that
	/// has not fired yet.
	/// </summary>
	private IDisposable switchInactiveStream;

	#region Moving
	/// <summary>
	/// With the pingPong loop, each object moves from where it starts to its local target x and
	/// back. The time values are seconds per leg, so fever only changes the speed, not the path.
	/// For example, smoke takes 120 s per leg normally and 3 s in fever, which is 40 times faster.
	/// </summary>
	private readonly float SMOKE_MOVE_TARGET_X_LEFT = -220f;
	private readonly float SMOKE_MOVE_TARGET_X_RIGHT = 240f;
	private readonly float SMOKE_MOVE_TIME_NORMAL = 120f;
	private readonly float SMOKE_MOVE_TIME_FEVER = 3f;
	private readonly iTween.EaseType SMOKE_EASE_TYPE = iTween.EaseType.linear;

	private readonly float MOON_MOVE_TARGET_X = -120f;
	private readonly float MOON_MOVE_TIME_NORMAL = 30f;
	private readonly float MOON_MOVE_TIME_FEVER = 1f;
	private readonly iTween.EaseType MOON_EASE_TYPE = iTween.EaseType.linear;

	private readonly float CLOUD_LEFT_MOVE_TARGET_X = -310f;
	private readonly float CLOUD_LEFT_MOVE_TIME_NORMAL = 45f;
	private readonly float CLOUD_LEFT_MOVE_TIME_FEVER = 1f;
	private readonly iTween.EaseType CLOUD_LEFT_EASE_TYPE = iTween.EaseType.linear;

	private readonly float CLOUD_RIGHT_MOVE_TARGET_X = 40f;
	private readonly float CLOUD_RIGHT_MOVE_TIME_NORMAL = 55f;
	private readonly float CLOUD_RIGHT_MOVE_TIME_FEVER = 2f;
	private readonly iTween.EaseType CLOUD_RIGHT_EASE_TYPE = iTween.EaseType.linear;

	private readonly float COMPASS_MOVE_TARGET_X = 75f;
	private readonly float COMPASS_MOVE_TIME_NORMAL = 100f;
	private readonly float COMPASS_MOVE_TIME_FEVER = 10f;
	private readonly iTween.EaseType COMPASS_EASE_TYPE = iTween.EaseType.linear;
	#endregion
	/// <summary>
	/// Delay in seconds before the objects are hidden; showing them uses a zero delay.
	/// </summary>
	private readonly double OBJECT_INACTIVE_TIME = 1.5;

	public GameObject CompassObject
	{
		get { return compassObject; }
	}

	public GameObject MoonObject
	{
		get { return moonObject; }
	}

	public GameObject CloudRightObject
	{
		get { return cloudRightObject; }
	}

	public GameObject CloudLeftObject
	{
		get { return cloudLeftObject; }
	}

	public GameObject SmokeRightObject
	{
		get { return smokeRightObject; }
	}

	public GameObject SmokeLeftObject
	{
		get { return smokeLeftObject; }
	}

	#region Public
	/// <summary>
	/// isFever picks only each object's time value. Target x, ease and loop type are the same in
	/// both modes.
	/// </summary>
	public void StartObjectsTween(bool isFever)
	{
		iTween.MoveTo(SmokeLeftObject, iTween.Hash(
				"x", SMOKE_MOVE_TARGET_X_LEFT,
				"time", isFever ? SMOKE_MOVE_TIME_FEVER : SMOKE_MOVE_TIME_NORMAL,
				"easeType", SMOKE_EASE_TYPE,
				"loopType", iTween.LoopType.pingPong,
				"isLocal", true
			)
		);

		iTween.MoveTo(SmokeRightObject, iTween.Hash(
				"x", SMOKE_MOVE_TARGET_X_RIGHT,
				"time", isFever ? SMOKE_MOVE_TIME_FEVER : SMOKE_MOVE_TIME_NORMAL,
				"easeType", SMOKE_EASE_TYPE,
				"loopType", iTween.LoopType.pingPong,
				"isLocal", true
			)
		);

		iTween.MoveTo(MoonObject, iTween.Hash(
				"x", MOON_MOVE_TARGET_X,
				"time", isFever ? MOON_MOVE_TIME_FEVER : MOON_MOVE_TIME_NORMAL,
				"easeType", MOON_EASE_TYPE,
				"loopType", iTween.LoopType.pingPong,
				"isLocal", true
			)
		);

		iTween.MoveTo(CloudLeftObject, iTween.Hash(
				"x", CLOUD_LEFT_MOVE_TARGET_X,
				"time", isFever ? CLOUD_LEFT_MOVE_TIME_FEVER : CLOUD_LEFT_MOVE_TIME_NORMAL,
				"easeType", CLOUD_LEFT_EASE_TYPE,
				"loopType", iTween.LoopType.pingPong,
				"isLocal", true
			)
		);

		iTween.MoveTo(CloudRightObject, iTween.Hash(
				"x", CLOUD_RIGHT_MOVE_TARGET_X,
				"time", isFever ? CLOUD_RIGHT_MOVE_TIME_FEVER : CLOUD_RIGHT_MOVE_TIME_NORMAL,
				"easeType", CLOUD_RIGHT_EASE_TYPE,
				"loopType", iTween.LoopType.pingPong,
				"isLocal", true
			)
		);

		iTween.MoveTo(CompassObject, iTween.Hash(
				"x", COMPASS_MOVE_TARGET_X,
				"time", isFever ? COMPASS_MOVE_TIME_FEVER : COMPASS_MOVE_TIME_NORMAL,
				"easeType", COMPASS_EASE_TYPE,
				"loopType", iTween.LoopType.pingPong,
				"isLocal", true
			)
		);
	}

	public void SetActiveObjects(bool value)
	{
		// Cancel any earlier pending toggle. Otherwise a show that follows a hide could be undone
		// when the old 1.5 s timer fires.
		if (switchInactiveStream != null) {
			switchInactiveStream.Dispose();
			switchInactiveStream = null;
		}

		// For example, value false waits 1.5 s before hiding, while value true fires the timer
		// with no delay.
		var time = value ? 0 : OBJECT_INACTIVE_TIME;

		switchInactiveStream = 
			Observable
				.Timer(TimeSpan.FromSeconds(time))
				.Subscribe(_ => {
					CompassObject.SetActive(value);
					MoonObject.SetActive(value);
					CloudRightObject.SetActive(value);
					CloudLeftObject.SetActive(value);
					SmokeRightObject.SetActive(value);
					SmokeLeftObject.SetActive(value);
				})
				.AddTo(this);
	}
	#endregion
}
