// Stand-in for NGUI: UIPopupList (a choice among items; setting the value runs onChange).
using System.Collections.Generic;
using UnityEngine;

public class UIPopupList : UIWidgetContainer
{
	public static UIPopupList current;

	public List<string> items = new List<string>();
	public List<EventDelegate> onChange = new List<EventDelegate>();
	[SerializeField] string mSelectedItem;

	public string value {
		get { return mSelectedItem; }
		set { Set(value, true); }
	}

	public void Set(string value, bool notify)
	{
		if (mSelectedItem == value) {
			return;
		}
		mSelectedItem = value;
		if (!notify) {
			return;
		}
		UIPopupList previous = current;
		current = this;
		try {
			EventDelegate.Execute(onChange);
		} finally {
			current = previous;
		}
	}

	public void AddItem(string text)
	{
		items.Add(text);
	}

	public void Clear()
	{
		items.Clear();
	}
}
