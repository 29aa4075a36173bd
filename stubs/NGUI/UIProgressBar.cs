// Stand-in for NGUI: UIProgressBar, UISlider and UIScrollBar (a 0..1 value, stepped if asked; changes run onChange).
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : UIWidgetContainer
{
	public delegate void OnDragFinished();

	public List<EventDelegate> onChange = new List<EventDelegate>();
	public OnDragFinished onDragFinished;
	public int numberOfSteps;
	[SerializeField] protected UIWidget mFG;
	[SerializeField] protected UIWidget mBG;
	[SerializeField] protected float mValue = 1f;

	public UIWidget foregroundWidget {
		get { return mFG; }
		set { mFG = value; }
	}

	public UIWidget backgroundWidget {
		get { return mBG; }
		set { mBG = value; }
	}

	public float value {
		get {
			if (numberOfSteps > 1) {
				return Mathf.Round(mValue * (numberOfSteps - 1)) / (numberOfSteps - 1);
			}
			return mValue;
		}
		set {
			float before = this.value;
			mValue = Mathf.Clamp01(value);
			if (before == this.value) {
				return;
			}
			EventDelegate.Execute(onChange);
		}
	}
}

public class UISlider : UIProgressBar
{
}

public class UIScrollBar : UIProgressBar
{
}
