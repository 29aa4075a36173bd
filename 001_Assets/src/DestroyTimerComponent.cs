/*
 * Destroys its object once more than `timeToLive` seconds of NGUI real time have passed, and never
 * if `timeToLive` is not positive.
 */
using UnityEngine;

public class DestroyTimerComponent : MonoBehaviour
{
	private float timeDelta = 0;
	private float timeToLive;

	void Update()
	{
		if (timeToLive <= 0f) {
			return;
		}

		timeDelta += RealTime.deltaTime;
		if (timeDelta > timeToLive) {
			gameObject.transform.parent = null;
			Destroy(gameObject);
		}
	}

	public void Prepare(float timeToLive)
	{
		this.timeToLive = timeToLive;
	}
}
