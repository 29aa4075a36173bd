using System;
using UnityEngine;

/**
 * レガリア一覧ページ(RegaliaListPage)のタブごとの一覧の基底
 * 出すレガリアを ItemFilter で選び、行置き場から借りた行を並べる
 */
public abstract class RegaliaItemList : VariableScrollViewBase
{
	protected IRegaliaItemListPage parent;

	/** 一覧に出すレガリアか */
	public Func<Regalia, bool> ItemFilter { get; set; }

	public virtual void Prepare(IRegaliaItemListPage parent)
	{
		this.parent = parent;
		ItemFilter = regalia => true;
	}

	/** 行が押された時 */
	protected abstract void OnClickListItem(RegaliaListRow row);

	/** 一覧が選ばれた時 */
	protected virtual void OnActivate()
	{
	}

	/** 行に選べない理由を当てる関数を設定する */
	public virtual void PrepareLock(RegaliaListItemPool itemPool)
	{
		itemPool.SetLockChecker(null);
	}

	/** 一覧を選ばれた状態にする */
	public void Activate()
	{
		gameObject.SetActive(true);
		OnActivate();
	}

	/** 行置き場の行を並べる */
	public void UpdateItemList(RegaliaListItemPool itemPool)
	{
		Clear();
		foreach (var row in itemPool.ItemList) {
			AddListItem(row.gameObject);
			row.SetOnClick(OnClickListItem);
		}
		UpdateNumberLabel();
		Reposition();
	}
}
