/*
 * Lists owned regalias; tapping a row opens that regalia's equip page, and activating the list
 * hides the function footer.
 */
using UnityEngine;

public class RegaliaEquipmentList : RegaliaItemList {

	protected override void OnClickListItem (RegaliaListRow row)
	{
		ChangeablePage.ChangeRegaliaEquipPage(row.target.Id);
	}

	protected override void OnActivate ()
	{
		//一覧に戻るボタン以外を消す。
		Page.current.UpdateFunctionFooter(Page.FunctionFooterPosition.Hidden);
	}
}
