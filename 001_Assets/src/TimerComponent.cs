/*
 * Runs a callback once after a delay counted in NGUI real time, so time scale has no effect.
 * Prepare rearms it, and a delay of zero or less never fires.
 */
using System;
using UnityEngine;

public class TimerComponent : MonoBehaviour {
	private float timeDelta = 0;
	private float timeToAction = 0;
	private bool finish;
	private Action action;

	void Update() {
		if (timeToAction <= 0 || finish) return;
		timeDelta += RealTime.deltaTime;
		if (timeDelta > timeToAction) { // over time
			if (action != null)
				action();
			if (this == null) return;
			finish = true;
		}
	}
	
	public void Prepare(float timeToAction, Action action) {
		timeDelta = 0;
		finish = false;
		this.timeToAction = timeToAction;
		this.action = action;
	}
}
