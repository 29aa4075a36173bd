// Stand-in for NGUI: UITweener and TweenAlpha/TweenPosition/TweenScale (run on the frame loop, then fire onFinished).
using System.Collections.Generic;
using UnityEngine;

public class UITweener : MonoBehaviour
{
	public enum Style
	{
		Once,
		Loop,
		PingPong
	}

	public Style style = Style.Once;
	public AnimationCurve animationCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f), new Keyframe(1f, 1f, 1f, 0f));
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();
	float factor;
	float direction = 1f;

	// Steps by the real time that passed (tweens ignore the time scale).
	protected virtual void Update()
	{
		factor += duration > 0f ? direction * RealTime.deltaTime / duration : direction * 1000f;
		if (style == Style.Loop) {
			if (factor > 1f) {
				factor -= Mathf.Floor(factor);
			}
		} else if (style == Style.PingPong) {
			if (factor > 1f) {
				factor = 1f - (factor - Mathf.Floor(factor));
				direction = -direction;
			} else if (factor < 0f) {
				factor = -factor;
				factor -= Mathf.Floor(factor);
				direction = -direction;
			}
		}
		if (style == Style.Once && (duration <= 0f || factor > 1f || factor < 0f)) {
			factor = Mathf.Clamp01(factor);
			Sample(factor, true);
			enabled = false;
			EventDelegate.Execute(onFinished);
			return;
		}
		Sample(factor, false);
	}

	void Sample(float factor, bool isFinished)
	{
		float f = Mathf.Clamp01(factor);
		OnUpdate(animationCurve != null ? animationCurve.Evaluate(f) : f, isFinished);
	}

	// Applies the eased factor (0 at from, 1 at to) to the target.
	protected virtual void OnUpdate(float factor, bool isFinished)
	{
	}

	public void Play()
	{
		Play(true);
	}

	public void PlayForward()
	{
		Play(true);
	}

	public void PlayReverse()
	{
		Play(false);
	}

	// Runs the tween toward the end (forward) or back toward the start, from where it is now.
	public void Play(bool forward)
	{
		direction = forward ? 1f : -1f;
		enabled = true;
	}

	public void ResetToBeginning()
	{
		factor = direction < 0f ? 1f : 0f;
		Sample(factor, false);
	}

	public void SetOnFinished(EventDelegate del)
	{
		EventDelegate.Set(onFinished, del);
	}

	public void AddOnFinished(EventDelegate.Callback del)
	{
		EventDelegate.Add(onFinished, del);
	}
}

// A tween of the alpha of the widget or panel on its object.
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;
	float own = 1f;

	UIRect Rect {
		get { return NGUITools.FindExisting<UIRect>(gameObject); }
	}

	public float value {
		get {
			UIRect r = Rect;
			return r != null ? r.alpha : own;
		}
		set {
			own = value;
			UIRect r = Rect;
			if (r != null) {
				r.alpha = value;
			}
		}
	}

	// Starts from and to at the present alpha, as a tween newly put on an object does.
	public TweenAlpha()
	{
		if (gameObject != null) {
			from = to = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Mathf.Lerp(from, to, factor);
	}
}

// A tween of the object's local position.
public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public Vector3 value {
		get { return transform.localPosition; }
		set { transform.localPosition = value; }
	}

	// Starts from and to at the present position, as a tween newly put on an object does.
	public TweenPosition()
	{
		if (gameObject != null) {
			from = to = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = from * (1f - factor) + to * factor;
	}
}

// A tween of the object's local scale.
public class TweenScale : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public Vector3 value {
		get { return transform.localScale; }
		set { transform.localScale = value; }
	}

	// Starts from and to at the present scale, as a tween newly put on an object does.
	public TweenScale()
	{
		if (gameObject != null) {
			from = to = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = from * (1f - factor) + to * factor;
	}
}
