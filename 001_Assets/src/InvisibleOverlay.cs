using UnityEngine;

/// <summary>
/// 画面全体を覆う見えない板(出している間は下のボタンが押せない)
/// ShowRefCount/HideRefCountは出した数を数え、最後のHideRefCountで消す
/// </summary>
public class InvisibleOverlay : SingletonMonoBehaviour<InvisibleOverlay> {
	private int refCount;

	public bool IsShowing {
		get { return Overlay.activeSelf; }
	}

	private GameObject Overlay {
		get {
			var t = transform.Find("Overlay");
			if (t == null) {
				var go = new GameObject("Overlay");
				go.transform.SetParent(transform, false);
				t = go.transform;
			}
			return t.gameObject;
		}
	}

	/// <summary>
	/// layerのレイヤーに出す
	/// </summary>
	public void Show(int layer = 0) {
		var overlay = Overlay;
		overlay.layer = layer;
		overlay.SetActive(true);
	}

	/// <summary>
	/// 数えていた分もまとめて消す
	/// </summary>
	public void Hide() {
		refCount = 0;
		Overlay.SetActive(false);
	}

	/// <summary>
	/// 出して、出した数を返す
	/// </summary>
	public int ShowRefCount() {
		refCount++;
		Show();
		return refCount;
	}

	public void HideRefCount() {
		if (refCount > 0) {
			refCount--;
		}
		if (refCount == 0) {
			Overlay.SetActive(false);
		}
	}
}
