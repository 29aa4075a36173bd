using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/**
 * レガリアを複数選べる一覧の基底(選んだ順にバッジを出す)
 */
public abstract class RegaliaMultiSelectList : VariableScrollViewBase<RegaliaListRow>
{
	List<RegaliaListRow> selectedItemList = new List<RegaliaListRow>();

	/** 一覧に出すレガリアか */
	public Func<Regalia, bool> ItemFilter { get; set; }

	/** 並び替え設定の絞り込みを使うか */
	public bool IsFilterEnabled { get; set; }

	/** 行が押されて選択が変わった時 */
	public Action<RegaliaListRow> onClick;

	/** 選んだ行(選んだ順) */
	public List<RegaliaListRow> SelectedItemList
	{
		get { return selectedItemList; }
	}

	/** 一覧を作る */
	public abstract void PrepareItemList();

	/** 行の選択バッジ */
	public abstract SelectBadgePart GetBadgePart(RegaliaListRow item);

	/** 作った行を一覧にする */
	protected void PrepareItemList(List<RegaliaListRow> rowList)
	{
		ItemList = rowList;
		selectedItemList.Clear();
		foreach (var row in rowList) {
			GetBadgePart(row).Hide();
			row.SetOnClick(OnClickRow);
		}
	}

	void OnClickRow(RegaliaListRow row)
	{
		if (selectedItemList.Contains(row)) {
			selectedItemList.Remove(row);
		} else {
			selectedItemList.Add(row);
		}
		UpdateBadges();

		if (onClick != null) {
			onClick(row);
		}
	}

	void UpdateBadges()
	{
		foreach (var row in ItemList) {
			var index = selectedItemList.IndexOf(row);
			if (index < 0) {
				GetBadgePart(row).Hide();
			} else {
				GetBadgePart(row).Show(index + 1);
			}
		}
	}

	/** 選択をすべて外す */
	public void ResetSelection()
	{
		selectedItemList.Clear();
		foreach (var row in ItemList) {
			row.SetLock(null);
		}
		UpdateBadges();
	}

	/** 持っていないレガリア(素材に使ったもの)の行を消す */
	public override void Cleanup()
	{
		var regaliaMap = SingletonMonoBehaviour<UserService>.Instance.RegaliaMap;
		foreach (var row in ItemList.Where(row => row != null && !regaliaMap.ContainsKey(row.target.Id)).ToList()) {
			ItemList.Remove(row);
			selectedItemList.Remove(row);
			itemObjectList.Remove(row.gameObject);
			Destroy(row.gameObject);
		}
		base.Cleanup();
		UpdateNumberLabel();
	}

	/** 一覧を片付ける */
	public void TeardownItemList()
	{
		selectedItemList.Clear();
		Teardown();
	}
}
