using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 項目をグリッドに並べるスクロールビューの基底
/// 項目はitemPrefabから作るか、外から渡されたものを並べる。項目がない時は空のラベルを出す
/// </summary>
public class VariableScrollViewBase : MonoBehaviour {
	[SerializeField]
	protected UIScrollView scrollView;

	[SerializeField]
	protected UIGrid grid;

	[SerializeField]
	protected GameObject itemPrefab;

	[SerializeField]
	protected UILabel emptyLabel;

	[SerializeField]
	protected UILabel numberLabel;

	/// <summary>
	/// 並べている項目
	/// </summary>
	protected List<GameObject> itemObjectList = new List<GameObject>();

	public UIGrid Grid {
		get { return grid; }
	}

	public UIScrollView ScrollView {
		get { return scrollView; }
	}

	/// <summary>
	/// 項目を一つ作って並べる(整えるのは呼び出し側)
	/// </summary>
	public GameObject CreateListItemObject() {
		var go = NGUITools.AddChild(grid.gameObject, itemPrefab);
		go.name = itemObjectList.Count.ToString("D4");
		go.SetActive(true);
		itemObjectList.Add(go);
		return go;
	}

	/// <summary>
	/// 外で作った項目を並べる
	/// </summary>
	public void AddListItem(GameObject item) {
		item.transform.SetParent(grid.transform, false);
		item.SetActive(true);
		itemObjectList.Add(item);
	}

	public void SetEmptyLabel(string text) {
		emptyLabel.text = text;
	}

	/// <summary>
	/// 項目数を出し、項目がなければ空のラベルを出す
	/// </summary>
	public void UpdateNumberLabel() {
		var count = itemObjectList.Count;
		if (numberLabel != null) {
			numberLabel.text = count.ToString();
		}
		if (emptyLabel != null) {
			emptyLabel.gameObject.SetActive(count == 0);
		}
	}

	public void Reposition() {
		grid.Reposition();
		scrollView.ResetPosition();
	}

	/// <summary>
	/// 項目が少なくても左端から並ぶよう、スクロールを左端に合わせる
	/// </summary>
	public void SetHorizontalAnchor() {
		scrollView.ResetPosition();
	}

	/// <summary>
	/// 並びから外す(項目は消さない)
	/// </summary>
	public virtual void Clear() {
		itemObjectList.Clear();
	}

	/// <summary>
	/// 並べている項目をすべて消す
	/// </summary>
	public virtual void DestroyAll() {
		foreach (var go in itemObjectList) {
			if (go != null) {
				go.SetActive(false);
				Destroy(go);
			}
		}
		itemObjectList.Clear();
	}

	public virtual void Teardown() {
		Clear();
	}
}

/// <summary>
/// 項目の部品がTのスクロールビュー
/// </summary>
public class VariableScrollViewBase<T> : VariableScrollViewBase where T : ScrollViewItem {
	private List<T> itemList = new List<T>();

	public List<T> ItemList {
		get { return itemList; }
		protected set { itemList = value ?? new List<T>(); }
	}

	/// <summary>
	/// 項目をcount個作り、prepareで整えて並べる
	/// </summary>
	public void Prepare(int count, Action<int, T> prepare) {
		DestroyAll();
		for (int i = 0; i < count; i++) {
			var item = CreateListItemObject().GetComponent<T>();
			itemList.Add(item);
			prepare(i, item);
		}
		UpdateNumberLabel();
		Reposition();
	}

	/// <summary>
	/// 消えた項目を並びから外す
	/// </summary>
	public virtual void Cleanup() {
		itemList.RemoveAll(item => item == null);
		itemObjectList.RemoveAll(go => go == null);
	}

	public override void Clear() {
		base.Clear();
		itemList.Clear();
	}

	public override void DestroyAll() {
		base.DestroyAll();
		itemList.Clear();
	}

	public override void Teardown() {
		DestroyAll();
	}
}
