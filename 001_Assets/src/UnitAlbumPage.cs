/*
 * Lists unit album entries with a filter button. Clicking an entry saves the current page for back
 * navigation, tears this page down and builds a UnitDetail page. That page receives the entry
 * whose id matches the item's name, along with the unlocked units.
 */
using System.Collections.Generic;
using UnityEngine;

public class UnitAlbumPage : AlbumPage
{
	protected override void PrepareHook()
	{
		UseSubHeader("ユニット図鑑");
		UseSortButton("絞り込み", OnOpenPopUpClick);
		UseBackground("MyPage/Common");
	}

	public override void OnListItemClick(GameObject listItemObject)
	{
		// The page is pushed before Teardown so that going back can return to it.
		Page.stack.Push(Page.current);
		Teardown();
		Page.Anchor anchor = new Page.Anchor(0, 0, 0, 0);
		Transform transform = Page.PreparePrefab("Units/Prefabs", "UnitDetail", Page.manager.L2Object, anchor, false);
		UnitDetailPage component = transform.GetComponent<UnitDetailPage>();
		// List item objects are named by their master id, and int.Parse throws on a name that is
		// not a number.
		int masterId = int.Parse(listItemObject.name);
		Album.AlbumContent albumContent = album.Contents.Find((Album.AlbumContent content) => content.Id == masterId);
		List<Unit> unlockedUnitList = GetUnlockedUnitList();
		component.PrepareAlbum(albumContent.AlbumUnit, unlockedUnitList);
	}
}
