using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 項目を縦に並べたスクロールビューのポップアップ
/// </summary>
public abstract class ScrollViewPopupBase<T> : MonoBehaviour where T : ScrollViewPopupItem {
	[SerializeField]
	protected UIScrollView scrollView;

	[SerializeField]
	protected UIGrid grid;

	[SerializeField]
	protected GameObject itemPrefab;

	protected readonly List<T> items = new List<T>();

	/// <summary>
	/// 項目をcount個作り、それぞれをprepareで整える
	/// </summary>
	protected void PrepareList(int count, Action<int, T> prepare) {
		foreach (var item in items) {
			if (item != null) {
				Destroy(item.gameObject);
			}
		}
		items.Clear();

		for (int i = 0; i < count; i++) {
			var go = NGUITools.AddChild(grid.gameObject, itemPrefab);
			go.name = i.ToString();
			go.SetActive(true);
			var item = go.GetComponent<T>();
			items.Add(item);
			prepare(i, item);
		}

		grid.Reposition();
		scrollView.ResetPosition();
	}

	/// <summary>
	/// 表示する
	/// </summary>
	protected void Show() {
		gameObject.SetActive(true);
		OnOpened();
	}

	/// <summary>
	/// 閉じる(閉じるボタンから)
	/// </summary>
	public void Close() {
		gameObject.SetActive(false);
	}

	protected virtual void OnOpened() {
	}
}
