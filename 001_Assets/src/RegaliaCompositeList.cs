/*
 * Base-selection list for regalia enhancement that accepts every regalia and locks those already
 * at maximum level. Selecting a row pushes the current page onto the stack, tears it down and
 * opens the composite page for that regalia.
 */
using UnityEngine;


/**
 * レガリア, ベース選択用リスト
 */
public class RegaliaCompositeList : RegaliaItemList
{
	public override void Prepare(IRegaliaItemListPage parent)
	{
		base.Prepare(parent);
		this.ItemFilter = (Regalia regalia) => { return true; };
	}

	protected override void OnClickListItem(RegaliaListRow row)
	{
		Page.stack.Push(Page.current);
		Page.current.Teardown();
		RegaliaCompositePage.Show(row.target);
	}

	protected override void OnActivate()
	{
		Page.current.UpdateFunctionFooter(Page.FunctionFooterPosition.Hidden);
	}

    public override void PrepareLock(RegaliaListItemPool itemPool)
    {
        itemPool.SetLockChecker(regalia =>
        {
            if (regalia.IsMaxLevel) return "このレガリアは強化できません";
            return null;
        });
    }
}
