// Stand-in for NGUI: UIPlayTween (plays the tweens of a target object and fires onFinished when all of them are done).
using System.Collections.Generic;
using UnityEngine;

public class UIPlayTween : MonoBehaviour
{
	public enum Trigger
	{
		OnClick,
		Manual
	}

	public static UIPlayTween current;

	public int tweenGroup;
	public Trigger trigger = Trigger.OnClick;
	public bool resetOnPlay;
	public bool includeChildren;
	public List<EventDelegate> onFinished = new List<EventDelegate>();
	GameObject target;
	int running;

	// The object whose tweens play: as set, else this object.
	public GameObject tweenTarget {
		get { return target != null ? target : gameObject; }
		set { target = value; }
	}

	public void OnClick()
	{
		if (trigger == Trigger.OnClick && enabled) {
			Play(true);
		}
	}

	public void Play(bool forward)
	{
		GameObject go = tweenTarget;
		var tweens = new List<UITweener>();
		if (go.activeInHierarchy) {
			foreach (UITweener tw in includeChildren ? go.GetComponentsInChildren<UITweener>() : go.GetComponents<UITweener>()) {
				if (tw.tweenGroup == tweenGroup) {
					tweens.Add(tw);
				}
			}
		}
		running = tweens.Count;
		if (running == 0) {
			Finish();
			return;
		}
		foreach (UITweener tw in tweens) {
			if (resetOnPlay) {
				tw.tweenFactor = forward ? 0f : 1f;
			}
			tw.Play(forward);
			EventDelegate.Add(tw.onFinished, OnTweenFinished, true);
		}
	}

	void OnTweenFinished()
	{
		if (--running == 0) {
			Finish();
		}
	}

	void Finish()
	{
		UIPlayTween previous = current;
		current = this;
		try {
			EventDelegate.Execute(onFinished);
		} finally {
			current = previous;
		}
	}
}
