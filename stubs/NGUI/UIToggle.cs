// Stand-in for NGUI: UIToggle (an on/off value; a tap flips it and onChange runs on each change).
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : UIWidgetContainer
{
	public List<EventDelegate> onChange = new List<EventDelegate>();
	[SerializeField] bool state; // kept by prefabs and their copies, as NGUI's startsActive

	public bool value {
		get { return state; }
		set { Set(value, true); }
	}

	public void Set(bool state)
	{
		Set(state, true);
	}

	// Changes the value; runs onChange when the value changed and notify is set.
	public void Set(bool state, bool notify)
	{
		bool old = this.state;
		this.state = state;
		if (old != state && notify) {
			EventDelegate.Execute(onChange);
		}
	}

	public void OnClick()
	{
		if (enabled && gameObject.activeInHierarchy) {
			value = !value;
		}
	}
}
