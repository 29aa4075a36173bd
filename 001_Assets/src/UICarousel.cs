using System;
using UnityEngine;

/// <summary>
/// 子の名前が1からの番号になったカルーセル(スクロールビューに付ける)
/// 中央の子が変わるとインジケーターを更新してonCenterを呼ぶ
/// </summary>
public class UICarousel : MonoBehaviour {
	private const string INDICATOR_ON = "carousel01";
	private const string INDICATOR_OFF = "carousel00";

	[SerializeField]
	private Transform indicatorTransform;

	public Action<UICarousel> onCenter;

	private UICenterOnChild center;
	private int currentIndex = 1;

	public UICenterOnChild centerOnChild {
		get {
			if (center == null) {
				center = GetComponentInChildren<UICenterOnChild>();
				if (center == null) {
					center = transform.Find("Grid").GetComponent<UICenterOnChild>();
				}
				center.onCenter += OnCenter;
			}
			return center;
		}
	}

	public Transform IndicatorTransform {
		get { return indicatorTransform; }
	}

	/// <summary>
	/// 中央の子の番号(1から)
	/// </summary>
	public int CurrentIndex {
		get {
			var centered = centerOnChild.centeredObject;
			int index;
			if (centered != null && int.TryParse(centered.name, out index)) {
				currentIndex = index;
			}
			return currentIndex;
		}
	}

	public int ChildCount {
		get {
			var grid = centerOnChild.transform;
			int count = 0;
			for (int i = 0; i < grid.childCount; i++) {
				if (grid.GetChild(i).gameObject.activeSelf) {
					count++;
				}
			}
			return count;
		}
	}

	private void Awake() {
		var unused = centerOnChild;
	}

	/// <summary>
	/// 番号indexの子が中央になった表示にする
	/// </summary>
	public void UpdateOnCenter(int index) {
		currentIndex = index;
		if (indicatorTransform != null) {
			foreach (var sprite in indicatorTransform.GetComponentsInChildren<UISprite>()) {
				sprite.spriteName = sprite.name == index.ToString() ? INDICATOR_ON : INDICATOR_OFF;
			}
		}
		if (onCenter != null) {
			onCenter(this);
		}
	}

	private void OnCenter(GameObject centeredObject) {
		int index;
		if (centeredObject != null && int.TryParse(centeredObject.name, out index)) {
			UpdateOnCenter(index);
		}
	}
}
