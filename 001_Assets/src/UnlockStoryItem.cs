/*
 * Item subtype for story unlock items. Both constructors set only the type, the id and a count of
 * 1.
 */
using System.Collections.Generic;

public class UnlockStoryItem : Item
{
    public UnlockStoryItem(int id, Dictionary<string, object> parameters) : base(ItemType.UnlockStoryItem, id, 1, string.Empty)
    {
    }

    public UnlockStoryItem(int id) : base(ItemType.UnlockStoryItem, id, 1, string.Empty)
    {
    }
}
