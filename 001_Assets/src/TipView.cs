/*
 * Loading view that shows a fresh tip from TipService on each Show, but keeps the current tip when
 * Show comes in the same frame as Hide.
 */
using UnityEngine;

public class TipView : LoadingView {
	[SerializeField]
	private UILabel title;

	[SerializeField]
	private UILabel tip;

	private int lastFrame = -1;

	public override void Show(int maxProgress) {
		if (lastFrame != Time.frameCount) {
			var service = SingletonMonoBehaviour<TipService>.Instance;
			var c = service.Choice();
			title.text = c.Title;
			tip.text = c.Message;
			UILabelTool.Wrap(tip);
		}
		base.Show(maxProgress);
	}

	public override void Hide() {
		lastFrame = Time.frameCount;
		base.Hide();
	}
}
