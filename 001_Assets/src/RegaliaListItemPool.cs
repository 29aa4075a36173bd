using System;
using System.Collections.Generic;
using UnityEngine;

/**
 * レガリア一覧の行の置き場
 * 行を使い回し、一覧(RegaliaBasicList など)へは行を貸し出す
 */
public class RegaliaListItemPool : MonoBehaviour
{
	[SerializeField] GameObject itemPrefab;

	List<RegaliaListRow> allRows = new List<RegaliaListRow>();
	List<RegaliaListRow> itemList = new List<RegaliaListRow>();
	Func<Regalia, string> lockChecker;

	/** 貸し出し中の行(Prepareで渡したレガリアの順) */
	public List<RegaliaListRow> ItemList
	{
		get { return itemList; }
	}

	/** レガリアごとに行を整える(余った行は置き場に戻す) */
	public void Prepare(List<Regalia> regalias)
	{
		while (allRows.Count < regalias.Count) {
			var rowObject = NGUITools.AddChild(gameObject, itemPrefab);
			allRows.Add(rowObject.GetComponent<RegaliaListRow>());
		}

		itemList = new List<RegaliaListRow>();
		for (var i = 0; i < allRows.Count; ++i) {
			var row = allRows[i];
			if (i < regalias.Count) {
				row.gameObject.SetActive(true);
				row.Prepare(regalias[i]);
				row.SetLock(lockChecker != null ? lockChecker(regalias[i]) : null);
				itemList.Add(row);
			} else {
				row.transform.SetParent(transform, false);
				row.gameObject.SetActive(false);
			}
		}
	}

	/** 選べない理由を調べる関数を設定し、行に当てる */
	public void SetLockChecker(Func<Regalia, string> lockChecker)
	{
		this.lockChecker = lockChecker;
		foreach (var row in itemList) {
			row.SetLock(lockChecker != null ? lockChecker(row.target) : null);
		}
	}

	/** 行をすべて消す */
	public void Teardown()
	{
		foreach (var row in allRows) {
			if (row != null) {
				Destroy(row.gameObject);
			}
		}
		allRows.Clear();
		itemList.Clear();
		lockChecker = null;
	}
}
