using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ボタンを押し続けている間、onHoldPressをinterval秒ごとに呼ぶ(delay秒押してから)
/// </summary>
public class HoldPressComponent : MonoBehaviour {
	public float delay = 0.5f;
	public float interval = 0.2f;
	public List<EventDelegate> onHoldPress = new List<EventDelegate>();

	private bool isPressed;
	private float nextTime;

	private void OnPress(bool pressed) {
		isPressed = pressed;
		nextTime = delay;
	}

	private void Update() {
		if (!isPressed) {
			return;
		}
		nextTime -= Time.deltaTime;
		if (nextTime <= 0f) {
			nextTime += interval;
			EventDelegate.Execute(onHoldPress);
		}
	}

	private void OnDisable() {
		isPressed = false;
	}
}
