/*
 * Looks up the TopPriority, Loading and Popup child transforms by name on first access and reuses
 * the cached result afterwards.
 */
using UnityEngine;

public class CommonUI : SingletonMonoBehaviour<CommonUI> {
	private Transform topPriority;
	public Transform TopPriority {
		get {
			return topPriority ?? (topPriority = transform.Find("TopPriority"));
		}
	}

	private Transform loading;
	public Transform Loading {
		get {
			return loading ?? (loading = transform.Find("Loading"));
		}
	}

	private Transform popup;
	public Transform Popup {
		get {
			return popup ?? (popup = transform.Find("Popup"));
		}
	}
}
