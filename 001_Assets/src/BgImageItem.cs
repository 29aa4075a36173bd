/*
 * Background-image item subtype: both constructors set only type and id, never reading the
 * parameter dictionary.
 */
using System.Collections.Generic;

public class BgImageItem: Item
{
	public BgImageItem(int id, Dictionary<string, object> parameters) : base(ItemType.BgImageItem, id)
	{
		this.ItemType = ItemType.BgImageItem;
	}
	
	public BgImageItem(int id): base(ItemType.BgImageItem, id)
	{
	}
}
