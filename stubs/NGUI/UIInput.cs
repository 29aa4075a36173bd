// Stand-in for NGUI: UIInput (a text field; the value shows on its label and changes run onChange).
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public enum Validation
	{
		None,
		Integer,
		Float,
		Alphanumeric,
		Username,
		Name,
		Filename
	}

	public UILabel label;
	public Validation validation = Validation.None;
	public int characterLimit;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	[SerializeField] protected string mValue = "";
	[SerializeField] protected string mDefaultText = "";

	public string value {
		get { return mValue; }
		set {
			string v = value ?? "";
			if (characterLimit > 0 && v.Length > characterLimit) {
				v = v.Substring(0, characterLimit);
			}
			if (v == mValue) {
				UpdateLabel();
				return;
			}
			mValue = v;
			UpdateLabel();
			EventDelegate.Execute(onChange);
		}
	}

	public string defaultText {
		get { return mDefaultText; }
		set {
			mDefaultText = value ?? "";
			UpdateLabel();
		}
	}

	void UpdateLabel()
	{
		if (label != null) {
			label.text = string.IsNullOrEmpty(mValue) ? mDefaultText : mValue;
		}
	}
}
