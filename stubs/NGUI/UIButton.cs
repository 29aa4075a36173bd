// Stand-in for NGUI: buttons (UIButtonColor state colors, UIButton taps running onClick, UIButtonOffset).
using System.Collections.Generic;
using UnityEngine;

public class UIWidgetContainer : MonoBehaviour
{
}

public class UIButtonColor : UIWidgetContainer
{
	public enum State
	{
		Normal,
		Hover,
		Pressed,
		Disabled
	}

	GameObject tweenTargetObject;
	bool tweenTargetSet;
	Color defaultColorValue;
	bool defaultColorCached;
	State stateValue = State.Normal;
	readonly Color disabledColor = Color.grey;

	public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
	public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);

	// The object whose widget takes the state colors; the button's own object unless set.
	public GameObject tweenTarget {
		get { return tweenTargetSet ? tweenTargetObject : gameObject; }
		set {
			tweenTargetObject = value;
			tweenTargetSet = true;
		}
	}

	public Color defaultColor {
		get {
			CacheDefaultColor();
			return defaultColorValue;
		}
		set {
			defaultColorCached = true;
			defaultColorValue = value;
		}
	}

	public virtual bool isEnabled {
		get { return enabled; }
		set { enabled = value; }
	}

	protected UIWidget TargetWidget {
		get {
			GameObject t = tweenTarget;
			return t == null ? null : NGUITools.FindExisting<UIWidget>(t);
		}
	}

	// Takes the target widget's present color as the normal color (once).
	public void CacheDefaultColor()
	{
		if (defaultColorCached) {
			return;
		}
		UIWidget w = TargetWidget;
		defaultColorValue = w != null ? w.color : Color.white;
		defaultColorCached = true;
	}

	public virtual void SetState(State state, bool instant)
	{
		CacheDefaultColor();
		stateValue = state;
		UpdateColor(instant);
	}

	public void UpdateColor(bool instant)
	{
		UIWidget w = TargetWidget;
		if (w != null) {
			w.color = ColorOf(stateValue);
		}
	}

	Color ColorOf(State s)
	{
		switch (s) {
		case State.Hover:
			return hover;
		case State.Pressed:
			return pressed;
		case State.Disabled:
			return disabledColor;
		default:
			return defaultColor;
		}
	}
}

public class UIButton : UIButtonColor
{
	public static UIButton current;

	public List<EventDelegate> onClick = new List<EventDelegate>();
	GameObject labelTarget;

	// The object of the button's caption: as set, else the first child with a label, else the button itself.
	public GameObject tweenLabelTarget {
		get {
			if (labelTarget != null) {
				return labelTarget;
			}
			foreach (UILabel label in GetComponentsInChildren<UILabel>(true)) {
				return label.gameObject;
			}
			return gameObject;
		}
		set { labelTarget = value; }
	}

	// A button with a collider is enabled with it; without one the component's own flag counts.
	public override bool isEnabled {
		get {
			if (!enabled) {
				return false;
			}
			Collider c = GetComponent<Collider>();
			if (c != null) {
				return c.enabled;
			}
			Collider2D c2 = GetComponent<Collider2D>();
			return c2 == null || c2.enabled;
		}
		set {
			if (isEnabled == value) {
				return;
			}
			Collider c = GetComponent<Collider>();
			Collider2D c2 = GetComponent<Collider2D>();
			if (c != null) {
				c.enabled = value;
			} else if (c2 != null) {
				c2.enabled = value;
			} else {
				enabled = value;
			}
			SetState(value ? State.Normal : State.Disabled, false);
		}
	}

	public string normalSprite {
		get {
			GameObject t = tweenTarget;
			UISprite s = t == null ? null : t.GetComponent<UISprite>();
			return s == null ? null : s.spriteName;
		}
		set {
			GameObject t = tweenTarget;
			UISprite s = t == null ? null : t.GetComponent<UISprite>();
			if (s != null) {
				s.spriteName = value;
			}
		}
	}

	public Sprite normalSprite2D {
		get {
			GameObject t = tweenTarget;
			UI2DSprite s = t == null ? null : t.GetComponent<UI2DSprite>();
			return s == null ? null : s.sprite2D;
		}
		set {
			GameObject t = tweenTarget;
			UI2DSprite s = t == null ? null : t.GetComponent<UI2DSprite>();
			if (s != null) {
				s.sprite2D = value;
			}
		}
	}

	// A tap: runs onClick with UIButton.current set to this button; a disabled or inactive button ignores it.
	public virtual void OnClick()
	{
		if (!isEnabled || !gameObject.activeInHierarchy) {
			return;
		}
		UIButton previous = current;
		current = this;
		try {
			EventDelegate.Execute(onClick);
		} finally {
			current = previous;
		}
	}
}

public class UIButtonOffset : MonoBehaviour
{
	public Vector3 pressed = new Vector3(2f, -2f, 0f);
	public float duration = 0.2f;
	Transform target;
	Vector3 restPosition;

	// Takes the object that moves when pressed and its resting place.
	public void Initialize(Transform target)
	{
		this.target = target;
		restPosition = target == null ? Vector3.zero : target.localPosition;
	}
}
