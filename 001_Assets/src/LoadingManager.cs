using UnityEngine;

/// <summary>
/// 通信中・読み込み中の表示
/// </summary>
public class LoadingManager : SingletonMonoBehaviour<LoadingManager> {
	public class Param {
		public static readonly Param None    = new Param(false, LoadingType.Communication);
		public static readonly Param Default = new Param(true, LoadingType.Communication);
		public static readonly Param Scene   = new Param(true, LoadingType.Scene);
		public static readonly Param Tips    = new Param(true, LoadingType.Tips);

		public bool IsVisible { get; private set; }
		public LoadingType Type { get; private set; }

		public Param(bool isVisible, LoadingType type) {
			IsVisible = isVisible;
			Type      = type;
		}
	}

	private int showCount = 0;

	public bool IsShowing {
		get { return showCount > 0; }
	}

	public LoadingType CurrentType { get; private set; }

	public void Show() {
		Show(LoadingType.Communication);
	}

	public void Show(Param param) {
		if (param != null && param.IsVisible) {
			Show(param.Type);
		}
	}

	public void Show(LoadingType type) {
		++showCount;
		CurrentType = type;
		Indicator.SetActive(true);
		if (type == LoadingType.Tips) {
			TipView.Show(0);
		}
	}

	public void Hide() {
		if (showCount > 0) {
			--showCount;
		}
		Indicator.SetActive(IsShowing);
		if (!IsShowing && tipView != null) {
			tipView.Hide();
		}
	}

	public void HideForce() {
		showCount = 0;
		Indicator.SetActive(false);
		if (tipView != null) {
			tipView.Hide();
		}
	}

	private GameObject indicator;

	private TipView tipView;

	// 読み込み中に出すヒント
	private TipView TipView {
		get {
			if (tipView == null) {
				tipView = NGUITools.AddChild(gameObject, Resources.Load<GameObject>("Loading/Prefabs/TipsLoading")).GetComponent<TipView>();
			}
			return tipView;
		}
	}

	private GameObject Indicator {
		get {
			if (indicator == null) {
				indicator = new GameObject("Loading");
				indicator.transform.SetParent(transform, false);
			}
			return indicator;
		}
	}
}
