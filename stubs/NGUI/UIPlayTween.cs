// Stand-in for NGUI: UIPlayTween (plays the tweens of a target object and fires onFinished when all of them are done).
using System.Collections.Generic;
using UnityEngine;

public class UIPlayTween : MonoBehaviour
{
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
		if (enabled) {
			Play(true);
		}
	}

	// Plays the target's tweens forward or back; with none to play (or the target inactive) it is done at once.
	public void Play(bool forward)
	{
		GameObject go = tweenTarget;
		UITweener[] tweens = go.activeInHierarchy ? go.GetComponents<UITweener>() : new UITweener[0];
		running = tweens.Length;
		if (running == 0) {
			EventDelegate.Execute(onFinished);
			return;
		}
		foreach (UITweener tw in tweens) {
			tw.Play(forward);
			EventDelegate.Add(tw.onFinished, OnTweenFinished, true);
		}
	}

	void OnTweenFinished()
	{
		if (--running == 0) {
			EventDelegate.Execute(onFinished);
		}
	}
}
