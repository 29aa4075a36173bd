using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// カルーセル(UICenterOnChildの付いたグリッド)をフリックで一つずつ送る
/// 子は表示順に並んでいるものとする
/// </summary>
public class FlickCarouselComponent : MonoBehaviour {
	/// <summary>
	/// フリックとみなすドラッグ量(画面上のピクセル)
	/// </summary>
	public float threshold = 30f;

	public Action<FlickComponent.Direction> onFlick;

	private UICenterOnChild centerOnChild;
	private bool isPressed;
	private Vector2 dragAmount;

	public void Prepare(UICenterOnChild centerOnChild) {
		this.centerOnChild = centerOnChild;
	}

	/// <summary>
	/// 名前がindexの子(なければindex番目の子)に合わせて準備する
	/// </summary>
	public void Prepare(UICenterOnChild centerOnChild, int index) {
		Prepare(centerOnChild);

		var children = Children();
		var target = children.Find(child => child.name == index.ToString());
		if (target == null && index >= 0 && index < children.Count) {
			target = children[index];
		}
		if (target != null) {
			centerOnChild.CenterOn(target);
		}
	}

	/// <summary>
	/// 一つ隣へ送る(Leftで次、Rightで前)
	/// </summary>
	public void Flick(FlickComponent.Direction direction) {
		if (centerOnChild == null) {
			return;
		}
		var children = Children();
		if (children.Count == 0) {
			return;
		}

		var centered = centerOnChild.centeredObject;
		int index = centered == null ? 0 : children.IndexOf(centered.transform);
		index += direction == FlickComponent.Direction.Left ? 1 : -1;
		if (index < 0 || index >= children.Count) {
			return;
		}

		centerOnChild.CenterOn(children[index]);
		if (onFlick != null) {
			onFlick(direction);
		}
	}

	private List<Transform> Children() {
		var children = new List<Transform>();
		for (int i = 0; i < transform.childCount; i++) {
			var child = transform.GetChild(i);
			if (child.gameObject.activeSelf) {
				children.Add(child);
			}
		}
		return children;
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
			Flick(dragAmount.x < 0f ? FlickComponent.Direction.Left : FlickComponent.Direction.Right);
		}
	}

	private void OnDrag(Vector2 delta) {
		if (isPressed) {
			dragAmount += delta;
		}
	}
}
