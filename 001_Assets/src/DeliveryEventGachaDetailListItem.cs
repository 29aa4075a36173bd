/*
 * Builds one category block of a gacha lineup. Each entry becomes a child row under the grid, the
 * first entry's category name titles the block, and the grid is laid out after all rows exist.
 */
using System.Collections.Generic;

using UniLinq;

using UnityEngine;

using API;

public class DeliveryEventGachaDetailListItem : ScrollViewItem
{
    [SerializeField]
    private UILabel categoryLabel;

    [SerializeField]
    private UIGrid grid;

    [SerializeField]
    private GameObject gachaItemPrefab;

    public void Prepare(List<API.DeliveryLineupResponse > lineupList)
    {
        int itemCount = lineupList.Count;
        for (int itemIndex = 0; itemIndex < itemCount; itemIndex++) 
        {
            var lineup = lineupList [itemIndex];
            
            if (itemIndex == 0) 
            {
                categoryLabel.text = lineup.CategoryName;
            }
            
            var item = CreateListItem (itemIndex);
            
            // Passes true only for the final entry.
            item.PrepareSimple (lineup, itemIndex >= itemCount - 1);
        }
        
        // Runs every EnvelopContent, including inactive ones, before the grid is repositioned.
        foreach (var envelop in GetComponentsInChildren<EnvelopContent>(true)) 
        {
            envelop.Execute ();
        }
        
        grid.Reposition ();
    }
    
    private EventBonusListItem CreateListItem(int index)
    {
        var item = NGUITools.AddChild (grid.gameObject, gachaItemPrefab);
        item.name = index.ToString ();
        return item.GetComponent<EventBonusListItem>();
    }
}
