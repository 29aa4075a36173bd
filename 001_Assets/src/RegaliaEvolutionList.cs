/*
 * Regalia list for picking an evolution base. Every regalia is shown, those whose
 * CanEvolutionSimulate is false are locked with a message, and tapping a row opens the evolution
 * page for it.
 */
using UnityEngine;

public class RegaliaEvolutionList : RegaliaItemList
{
	/// <summary>
	/// Prepare this instance.
	/// </summary>
	public override void Prepare (IRegaliaItemListPage parent)
	{
		base.Prepare (parent);
		ItemFilter = regalia =>{
			return true;
		};
	}

	/// <summary>
	/// リスト押した時の処理。
	/// </summary>
	protected override void OnClickListItem (RegaliaListRow row)
	{
		// The current page is pushed onto the stack before it is torn down and the evolution page
		// is shown.
		Page.stack.Push (Page.current);
		Page.current.Teardown ();
		RegaliaEvolutionPage.Show (row.target);
	}

	/// <summary>
	/// 一覧に戻るボタン以外を消す
	/// </summary>
	protected override void OnActivate ()
	{
		Page.current.UpdateFunctionFooter (Page.FunctionFooterPosition.Hidden);
	}

	public override void PrepareLock(RegaliaListItemPool itemPool)
	{
		itemPool.SetLockChecker(regalia => {
			if(!regalia.CanEvolutionSimulate) {
				return "このレガリアは進化できません";
			}
			return null;
		});
	}
}
