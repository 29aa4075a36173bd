/*
 * Scroll list for the regalia catalogue. It reparents pooled rows under its grid, records them in
 * itemObjectList and repositions itself whenever enabled.
 */
using UnityEngine;

/**
 * レガリア図鑑の一覧
 * Unity の ScrollView に従う
 */
public class RegaliaBasicList : VariableScrollViewBase
{
    void OnEnable()
    {
        this.Reposition();
    }
	
	public void UpdateItemList(RegaliaListItemPool itemPool)
	{
        var grid = this.Grid.transform;
        for (var i = 0; i < itemPool.ItemList.Count; ++i)
        {
            var item = itemPool.ItemList[i];
            item.transform.SetParent(grid, false);
            this.itemObjectList.Add(item.gameObject);
        }
	}
}
