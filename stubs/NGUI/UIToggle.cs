// Stand-in for NGUI: UIToggle (an on/off value; a tap flips it and onChange runs on each change).
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : UIWidgetContainer
{
	public static UIToggle current;

	public List<EventDelegate> onChange = new List<EventDelegate>();
	public bool startsActive;
	bool state;
	bool stateSet;

	public bool value {
		get { return stateSet ? state : startsActive; }
		set { Set(value, true); }
	}

	public void Set(bool state)
	{
		Set(state, true);
	}

	// Changes the value; when notify is set and the value changed, runs onChange with UIToggle.current set to this toggle.
	public void Set(bool state, bool notify)
	{
		bool old = value;
		this.state = state;
		stateSet = true;
		if (old == state || !notify) {
			return;
		}
		UIToggle previous = current;
		current = this;
		try {
			EventDelegate.Execute(onChange);
		} finally {
			current = previous;
		}
	}

	public void OnClick()
	{
		if (enabled && gameObject.activeInHierarchy) {
			value = !value;
		}
	}
}
