using UnityEngine;

/// <summary>
/// 読み込み中の画面. 進み具合（Progress / MaxProgress）を持つ.
/// </summary>
public class LoadingView : MonoBehaviour {
	public int Progress { get; set; }

	public int MaxProgress { get; private set; }

	public virtual void Show(int maxProgress) {
		MaxProgress = maxProgress;
		Progress = 0;
		gameObject.SetActive(true);
	}

	public virtual void Hide() {
		gameObject.SetActive(false);
	}

	public virtual void UpdateGauge() {
	}
}
