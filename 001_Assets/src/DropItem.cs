/*
 * Turns a battle's coin total and its dropped-item responses into one flat list of Item entries,
 * with the coin heaps first, for display. Prepare creates the list, so it must run before
 * DropItems, ItemCount or ArtCount is read.
 */
using System.Collections.Generic;
using System.Linq;
using API;

public class DropItem
{
    public DropItem()
    {
    }
    public int Coin { get; private set; }
    public List<Item> DropItems { get; private set; }
    public int ItemCount { get { return DropItems.Count(dropItem => dropItem.ItemType != ItemType.Zeru && dropItem.ItemType != ItemType.Unit); } }
    /// <summary>
    /// Counts the Unit entries; ItemCount counts everything that is neither Zeru nor Unit.
    /// </summary>
    public int ArtCount { get { return DropItems.Count(dropItem => dropItem.ItemType != ItemType.Zeru && dropItem.ItemType == ItemType.Unit); } }

    public void Prepare(int coin, List<DropItemResponse> dropItemResponses)
    {
        Coin = coin;
        DropItems = new List<Item>();
        List<Item> coinItems = CreateCoinItems(Coin);
        foreach (Item heap in coinItems)
        {
            DropItems.Add(heap);
        }
        foreach (DropItemResponse response in dropItemResponses)
        {
            int count = response.Count;
            var item = new Item(response);
            // One Item is made per response and added count times, so every copy is the same
            // object, each with Count 1.
            item.Count = 1;
            for (int i = 0; i < count; i++)
            {
                DropItems.Add(item);
            }
        }
    }

    public List<Item> CreateCoinItems(int coin)
    {
        List<Item> items = new List<Item>();
        int heaps = GetSpriteCount(coin);
        // For example, with 25 coins: heaps 3, split 8, remainder 1, giving heaps of 9, 8 and 8.
        // Zero or negative coins give no heaps.
        int split = coin <= 0 ? 0 : coin / heaps;
        int remainder = coin <= 0 ? 0 : coin % heaps;
        for (int i = 0; i < heaps; i++)
        {
            int number = i == 0 ? split + remainder : split;
            items.Add(Item.CreateCoin(number));
        }
        return items;
    }

    /// <summary>
    /// The boundaries are exclusive: 200 coins give 8 heaps, while 201 give 10.
    /// </summary>
    public int GetSpriteCount(int coin)
    {
        if (coin <= 0)
            return 0;
        else if (coin < 10)
            return 1;
        else if (coin < 40)
            return 3;
        else if (coin < 100)
            return 5;
        else if (coin < 201)
            return 8;
        else if (coin < 400)
            return 10;
        else if (coin < 700)
            return 15;
        return 20;
    }
}
