using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 大きさの違う項目を並べるスクロールビュー
/// 項目はitemPrefabから作り、tableに並べる。項目がない時はemptyObjectを出す
/// </summary>
public class VariableScrollView : MonoBehaviour {
	[SerializeField]
	private UIScrollView scrollView;

	[SerializeField]
	private UITable table;

	[SerializeField]
	private GameObject itemPrefab;

	[SerializeField]
	private GameObject emptyObject;

	private readonly List<GameObject> itemObjects = new List<GameObject>();
	private readonly List<ScrollViewItem> itemList = new List<ScrollViewItem>();

	public UIScrollView ScrollView {
		get { return scrollView; }
	}

	public List<ScrollViewItem> ItemList {
		get { return itemList; }
	}

	/// <summary>
	/// 項目をcount個作り、prepareで整えて並べる
	/// </summary>
	public void Prepare<T>(int count, Action<int, T> prepare) where T : ScrollViewItem {
		PrepareWithoutReposition(count, prepare);
		Reposition();
	}

	public void PrepareWithoutReposition<T>(int count, Action<int, T> prepare) where T : ScrollViewItem {
		Clear();
		for (int i = 0; i < count; i++) {
			var go = CreateObject();
			var item = go.GetComponent<T>();
			itemList.Add(item);
			prepare(i, item);
		}
		UpdateEmptyObject();
	}

	/// <summary>
	/// 項目を一つ作る(整えるのは呼び出し側)
	/// </summary>
	public GameObject CreateListItemObject() {
		var go = CreateObject();
		var item = go.GetComponents<ScrollViewItem>().FirstOrDefault();
		if (item != null) {
			itemList.Add(item);
		}
		return go;
	}

	private GameObject CreateObject() {
		var go = NGUITools.AddChild(table.gameObject, itemPrefab);
		go.name = itemObjects.Count.ToString("D4");
		go.SetActive(true);
		itemObjects.Add(go);
		return go;
	}

	public void UpdateEmptyObject() {
		emptyObject.SetActive(itemObjects.Count == 0);
	}

	public void Reposition() {
		table.Reposition();
		scrollView.ResetPosition();
	}

	/// <summary>
	/// 項目をすべて消す
	/// </summary>
	public void Clear() {
		foreach (var go in itemObjects) {
			if (go != null) {
				go.SetActive(false);
				Destroy(go);
			}
		}
		itemObjects.Clear();
		itemList.Clear();
	}

	public void Teardown() {
		Clear();
	}
}
