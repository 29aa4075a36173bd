// Stand-in for NGUI: UIEventTrigger (runs onClick on a tap).
using System.Collections.Generic;
using UnityEngine;

public class UIEventTrigger : MonoBehaviour
{
	public List<EventDelegate> onClick = new List<EventDelegate>();

	public void OnClick()
	{
		if (enabled) {
			EventDelegate.Execute(onClick);
		}
	}
}
