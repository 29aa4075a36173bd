// Stand-in for NGUI: SpringPanel (moves a panel toward a target over the frame loop, shifting its clip offset back).
using UnityEngine;

public class SpringPanel : MonoBehaviour
{
	public delegate void OnFinished();

	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public OnFinished onFinished;
	bool moving;

	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = NGUITools.AddMissingComponent<SpringPanel>(go);
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		sp.moving = true;
		sp.enabled = true;
		return sp;
	}

	void Update()
	{
		if (!moving) {
			return;
		}
		Vector3 before = transform.localPosition;
		float t = 1f - (float)System.Math.Exp(-strength * RealTime.deltaTime);
		Vector3 after = Vector3.Lerp(before, target, t);
		bool done = (after - target).sqrMagnitude < 0.01f;
		if (done) {
			after = target;
		}
		Vector3 offset = after - before;
		transform.localPosition = after;
		UIPanel panel = NGUITools.FindExisting<UIPanel>(gameObject);
		if (panel != null) {
			Vector2 co = panel.clipOffset;
			co.x -= offset.x;
			co.y -= offset.y;
			panel.clipOffset = co;
		}
		if (done) {
			moving = false;
			enabled = false;
			if (onFinished != null) {
				onFinished();
			}
		}
	}
}
