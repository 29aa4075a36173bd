using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// スクロールビューの見えている範囲の外にある項目を非アクティブにする(項目の多い一覧を軽くする)
/// 範囲はこのオブジェクトか親のUIPanelのクリップ範囲 (UIPanelがなければ全て見える)
/// </summary>
public class ScrollViewItemActiveSwitcher : MonoBehaviour {
	private List<UIWidget> itemList = new List<UIWidget>();
	private UIPanel panel;

	/// <summary>
	/// 切り替える項目を設定し、すぐに切り替える
	/// </summary>
	public void Prepare(List<UIWidget> itemList) {
		this.itemList = itemList;
		UpdateActive();
	}

	private void LateUpdate() {
		UpdateActive();
	}

	private void UpdateActive() {
		if (panel == null) {
			panel = NGUITools.FindInParents<UIPanel>(gameObject);
		}

		Vector3[] panelCorners = panel == null ? null : panel.worldCorners;
		foreach (var item in itemList) {
			if (item == null) {
				continue;
			}
			bool visible = panelCorners == null || Overlaps(item.worldCorners, panelCorners);
			if (item.gameObject.activeSelf != visible) {
				item.gameObject.SetActive(visible);
			}
		}
	}

	// 四隅(左下、左上、右上、右下)で表した二つの矩形が重なるか
	private static bool Overlaps(Vector3[] a, Vector3[] b) {
		return a[0].x <= b[2].x && b[0].x <= a[2].x && a[0].y <= b[2].y && b[0].y <= a[2].y;
	}
}
