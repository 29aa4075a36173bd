using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 端から端へ回り込むカルーセル(項目はこのオブジェクトの子)
/// 中央の項目が変わるとonCurrentItemChanged・onCurrentIndexChangedを呼ぶ
/// </summary>
public class UILoopableCarousel : MonoBehaviour {
	/// <summary>
	/// フリックとみなすドラッグ量(画面上のピクセル)
	/// </summary>
	public float threshold = 30f;

	public Action<GameObject> onCurrentItemChanged;
	public Action<int> onCurrentIndexChanged;

	private bool isPressed;
	private Vector2 dragAmount;

	public GameObject CurrentItem { get; private set; }

	public int CurrentIndex { get; private set; }

	/// <summary>
	/// 動かさずに項目を中央にする
	/// </summary>
	public void CenterOnImmediately(GameObject item) {
		var items = Items();
		int index = items.IndexOf(item);
		if (index < 0) {
			return;
		}
		CenterOn(items, index);
	}

	/// <summary>
	/// 隣の項目へ送る(stepが正なら次、負なら前。端からは反対の端へ)
	/// </summary>
	private void Move(int step) {
		var items = Items();
		if (items.Count == 0) {
			return;
		}
		int index = CurrentItem == null ? 0 : items.IndexOf(CurrentItem);
		index = ((index + step) % items.Count + items.Count) % items.Count;
		CenterOn(items, index);
	}

	private void CenterOn(List<GameObject> items, int index) {
		var item = items[index];
		var position = transform.localPosition;
		var itemPosition = item.transform.localPosition;
		transform.localPosition = new Vector3(-itemPosition.x, position.y, position.z);

		bool itemChanged = CurrentItem != item;
		bool indexChanged = CurrentIndex != index;
		CurrentItem = item;
		CurrentIndex = index;

		if (itemChanged && onCurrentItemChanged != null) {
			onCurrentItemChanged(item);
		}
		if (indexChanged && onCurrentIndexChanged != null) {
			onCurrentIndexChanged(index);
		}
	}

	private List<GameObject> Items() {
		var items = new List<GameObject>();
		for (int i = 0; i < transform.childCount; i++) {
			var child = transform.GetChild(i).gameObject;
			if (child.activeSelf) {
				items.Add(child);
			}
		}
		return items;
	}

	private void OnPress(bool pressed) {
		if (pressed) {
			isPressed = true;
			dragAmount = Vector2.zero;
			return;
		}
		if (!isPressed) {
			return;
		}
		isPressed = false;
		if (Mathf.Abs(dragAmount.x) >= threshold) {
			Move(dragAmount.x < 0f ? 1 : -1);
		}
	}

	private void OnDrag(Vector2 delta) {
		if (isPressed) {
			dragAmount += delta;
		}
	}
}
