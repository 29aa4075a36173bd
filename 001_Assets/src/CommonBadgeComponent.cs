/*
 * Badge that shows a number, or "!" as a plain notice when the count is 0 or the count is 100 or
 * more. Setting `Count` to 0 or below hides the badge.
 */
using UnityEngine;

public class CommonBadgeComponent : MonoBehaviour {
	private static readonly string NOTIFY_MARK = "!";

	private UILabel text;
	public UILabel Text {
		get {
			return text ?? (text = transform.FindChild ("Badge/Label").GetComponent<UILabel>());
		}
	}

	public void SetActive(bool isActive) {
		if (count == 0) {
			if (isActive) {
				Text.text = NOTIFY_MARK;
			}
		}
		gameObject.SetActive(isActive);
	}

	private int count = 0;
	public int Count {
		get {
			return count;
		}
		set {
			gameObject.SetActive (value > 0);
			Text.text = Format (value);
			count = value;
		}
	}

	private string Format(int cnt) {
		if (cnt < 100) {
			return cnt.ToString ();
		} else {
			return NOTIFY_MARK;
		}
	}
}
