/*
 * Item subtype for exchangeable currencies such as medals, with parameters ignored and a count of
 * 1. It also exposes shared static instances for four fixed ids.
 */
using System.Collections.Generic;

public class ExchangeableItem : Item
{
    public ExchangeableItem(int id, Dictionary<string, object> parameters) : base(ItemType.ExchangeableItem, id, 1, string.Empty)
    {
        ItemType = ItemType.ExchangeableItem;
    }

    public ExchangeableItem(int id) : base(ItemType.ExchangeableItem, id, 1, string.Empty)
    {
        ItemType = ItemType.ExchangeableItem;
    }

    /// <summary>
    /// Static fields are initialized in text order, so these ids are set before the shared
    /// instances below read them. If the instances were moved above the ids, each would be built
    /// with id 0.
    /// </summary>
    public static readonly int DRESS_MEDAL_ID         = 1;
    public static readonly int MEDAL_ID               = 2;
    public static readonly int MULTI_MEDAL_ID         = 10;
    public static readonly int GUILD_MEDAL_ID         = 3;

    public static readonly ExchangeableItem DRESS_MEDAL = new ExchangeableItem(DRESS_MEDAL_ID);
    public static readonly ExchangeableItem MEDAL = new ExchangeableItem(MEDAL_ID);
    public static readonly ExchangeableItem MULTI_MEDAL = new ExchangeableItem(MULTI_MEDAL_ID);
    public static readonly ExchangeableItem GUILD_MEDAL = new ExchangeableItem(GUILD_MEDAL_ID);
}
