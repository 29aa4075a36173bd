using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 選択リストのポップアップを開くボタンの基底
/// 押すとvaluesを並べたポップアップを開き、項目を選んでOKを押すとその値をcurrentValueにする(キャンセルなら元のまま)
/// </summary>
public abstract class SelectListPopupButtonBase<T> : MonoBehaviour {
	private const string GRID_PATH = "Tween/ScrollView/Grid";
	private const string OK_BUTTON_PATH = "Tween/OkButton";
	private const string CANCEL_BUTTON_PATH = "Tween/CancelButton";

	[SerializeField]
	protected UILabel label;

	[SerializeField]
	private GameObject popupPrefab;

	[SerializeField]
	private GameObject itemPrefab;

	protected UIButton button;

	/// <summary>
	/// 開いているポップアップ(閉じている間はnull)
	/// </summary>
	protected GameObject currentPopup;

	protected List<T> values = new List<T>();

	/// <summary>
	/// 決まっている値
	/// </summary>
	protected T currentValue;

	/// <summary>
	/// ポップアップで選んでいる値(OKで決まる)
	/// </summary>
	protected T selectedValue;

	public T Value {
		get { return currentValue; }
	}

	/// <summary>
	/// 選べる値と今の値を設定する。ボタンを押すとポップアップが開く
	/// </summary>
	public void SetValues(List<T> values, T currentValue) {
		this.values = values;
		this.currentValue = currentValue;
		this.selectedValue = currentValue;

		if (button == null) {
			button = GetComponent<UIButton>();
		}
		EventDelegate.Set(button.onClick, Show);

		OnUpdateLabel();
	}

	/// <summary>
	/// ポップアップを開いて値を並べる
	/// </summary>
	protected virtual void Show() {
		if (currentPopup != null) {
			Close();
		}
		selectedValue = currentValue;

		var parent = Page.manager != null ? Page.manager.L5Object : GameObject.Find("L5");
		currentPopup = NGUITools.AddChild(parent, popupPrefab);
		currentPopup.name = popupPrefab.name;
		currentPopup.SetActive(true);

		var grid = currentPopup.transform.Find(GRID_PATH).GetComponent<UIGrid>();
		for (int i = 0; i < values.Count; i++) {
			var itemObject = NGUITools.AddChild(grid.gameObject, itemPrefab);
			itemObject.name = i.ToString("D3");
			itemObject.SetActive(true);

			OnPrepareItem(i, GetItem(itemObject));

			int index = i;
			EventDelegate.Set(itemObject.GetComponent<UIButton>().onClick, () => OnSelectItem(index));
		}
		grid.Reposition();

		EventDelegate.Set(currentPopup.transform.Find(OK_BUTTON_PATH).GetComponent<UIButton>().onClick, OnClickOk);
		EventDelegate.Set(currentPopup.transform.Find(CANCEL_BUTTON_PATH).GetComponent<UIButton>().onClick, OnClickCancel);
	}

	/// <summary>
	/// index番目の項目を整える
	/// </summary>
	protected abstract void OnPrepareItem(int index, SelectListPopupItem item);

	/// <summary>
	/// ボタンのラベルを今の値にする
	/// </summary>
	protected abstract void OnUpdateLabel();

	protected virtual void OnSelectItem(int selectIndex) {
		selectedValue = values[selectIndex];
	}

	protected virtual void OnClickOk() {
		currentValue = selectedValue;
		OnUpdateLabel();
		Close();
	}

	protected virtual void OnClickCancel() {
		selectedValue = currentValue;
		Close();
	}

	private void Close() {
		if (currentPopup == null) {
			return;
		}
		currentPopup.SetActive(false);
		Destroy(currentPopup);
		currentPopup = null;
	}

	/// <summary>
	/// 項目のコンポーネント。プレハブに付いていなければ、値を受け取るPrepare(T)を持つ項目クラスを付ける
	/// </summary>
	private static SelectListPopupItem GetItem(GameObject itemObject) {
		var item = itemObject.GetComponents<SelectListPopupItem>().FirstOrDefault();
		if (item != null) {
			return item;
		}
		var itemType = typeof(SelectListPopupItem).Assembly.GetTypes()
			.FirstOrDefault(type => type.IsSubclassOf(typeof(SelectListPopupItem)) && type.GetMethod("Prepare", new Type[] { typeof(T) }) != null);
		return (SelectListPopupItem)itemObject.AddComponent(itemType ?? typeof(SelectListPopupItem));
	}
}
