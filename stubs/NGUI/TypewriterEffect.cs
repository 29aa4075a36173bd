// Stand-in for NGUI: TypewriterEffect (reveals its label's text a few characters per second, then fires onFinished).
using System.Collections.Generic;
using UnityEngine;

public class TypewriterEffect : MonoBehaviour
{
	const int CharsPerSecond = 20;

	public bool keepFullDimensions;
	public List<EventDelegate> onFinished = new List<EventDelegate>();
	UILabel label;
	string fullText = "";
	int shown;
	float startTime;
	bool reset = true;
	bool active;

	public bool isActive {
		get { return active; }
	}

	// Starts over from the first character of the label's present text.
	public void ResetToBeginning()
	{
		reset = true;
		active = true;
	}

	public void ResetAndPlay()
	{
		ResetToBeginning();
		Update();
	}

	// Shows the whole text at once.
	public void Finish()
	{
		if (!active) {
			return;
		}
		if (reset) {
			Capture();
		}
		active = false;
		shown = fullText.Length;
		if (label != null) {
			label.text = fullText;
		}
		EventDelegate.Execute(onFinished);
	}

	void OnEnable()
	{
		reset = true;
		active = true;
	}

	void OnDisable()
	{
		Finish();
	}

	void Update()
	{
		if (!active) {
			return;
		}
		if (reset) {
			Capture();
		}
		int target = Mathf.FloorToInt((RealTime.time - startTime) * CharsPerSecond);
		while (shown < fullText.Length && shown < target) {
			int skip = NGUIText.MarkupLength(fullText, shown);
			shown += skip > 0 ? skip : 1;
		}
		if (shown > fullText.Length) {
			shown = fullText.Length;
		}
		if (label != null) {
			label.text = fullText.Substring(0, shown);
		}
		if (shown >= fullText.Length) {
			active = false;
			EventDelegate.Execute(onFinished);
		}
	}

	void Capture()
	{
		reset = false;
		label = GetComponent<UILabel>();
		fullText = label == null ? "" : label.text;
		shown = 0;
		startTime = RealTime.time;
	}
}
