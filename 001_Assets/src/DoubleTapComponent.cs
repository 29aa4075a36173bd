/*
 * Turns NGUI presses into tap or double-tap events. A press within `threshold` seconds of the
 * previous press fires `onDoubleTap`, and any other press fires `onTap`.
 */
using System.Collections.Generic;
using UnityEngine;

public class DoubleTapComponent : MonoBehaviour {
	public List<EventDelegate> onDoubleTap = new List<EventDelegate>();
	public List<EventDelegate> onTap = new List<EventDelegate>();
	public float threshold = 0.3f;

	private bool isPressed;
	private float pressedAt;

	private void OnPress(bool isPressed) {
		if (!isPressed) {
			return;
		}
		// With the 0.3 default, presses at 10.0 s and 10.2 s fire `onTap` and then `onDoubleTap`.
		// Each press resets the time, so a third press at 10.4 s is also a double tap.
		if (ElapsedTime () < threshold) {
			OnDoubleTap ();
		} else {
			OnTap ();
		}
		pressedAt = Time.realtimeSinceStartup;
		this.isPressed = isPressed;
	}

	private void OnDoubleTap() {
		EventDelegate.Execute (onDoubleTap);
	}

	private void OnTap() {
		EventDelegate.Execute (onTap);
	}

	private float ElapsedTime() {
		return Time.realtimeSinceStartup - pressedAt;
	}
}
