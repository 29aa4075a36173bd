// Stand-in for NGUI: UIEventTrigger (runs onClick on a tap).
using System.Collections.Generic;
using UnityEngine;

public class UIEventTrigger : MonoBehaviour
{
	public static UIEventTrigger current;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	public void OnClick()
	{
		if (!enabled) {
			return;
		}
		UIEventTrigger previous = current;
		current = this;
		try {
			EventDelegate.Execute(onClick);
		} finally {
			current = previous;
		}
	}
}
