/*
 * Collects battle loot: coins are summed, unit items go to ArtEggs, and everything else goes to
 * DropItems. Saving writes the coin count and two lists of item ids. Loading turns the ids back
 * into items through DropItemMap, which RegisterDropItems fills from each wave's monsters. Waves
 * therefore have to be registered before DeserializePrefs, or their items are not restored.
 */
using System.Collections.Generic;

using Photon;
public class TakingBox:
    BattleStoreBase
{
    /// <summary>
    /// Initializes a new instance of the <see cref="TakingBox"/> class.
    /// </summary>
    public TakingBox(Battle battle): base (battle)
    {
        this.CoinCount = 0;
        this.DropItems = new List<Item>();
        this.ArtEggs   = new List<Item>();
        this.DropItemMap = new Dictionary<int, Item>();
    }

    public int CoinCount { get; private set; }
    public List<Item> DropItems { get; set; }
    // 獲得したユニットのアイテム。
    public List<Item> ArtEggs   { get; set; }
    Dictionary<int, Item> DropItemMap { get; set; }

    public void RegisterDropItems(Wave wave) {
        foreach (var unit in wave.MonsterParty.Units) {
            foreach (var dropItem in unit.DropItem.DropItems) {
                // When several drops share an id, the first one registered is kept.
                if (!DropItemMap.ContainsKey(dropItem.Id)) {
                    DropItemMap.Add(dropItem.Id, dropItem);
                }
            }
        }
    }

    public void Add(Item item)
    {
        switch (item.ItemType)
        {
        case ItemType.Zeru:
            // Zeru is only added to the total and is never stored as an item.
            this.CoinCount += item.Count;
            break;

        case ItemType.Unit:
            this.ArtEggs.Add(item);
            break;

        default:
            this.DropItems.Add(item);
            break;
        }
    }

    public void SerializePrefs(CustomTypeBuffer buffer)
    {
        buffer.WriteInt(this.CoinCount);

        // The order here is coins, then drops, then eggs, and DeserializePrefs reads them back in
        // that same order.
        this.SerializeItemList(buffer, this.DropItems);
        this.SerializeItemList(buffer, this.ArtEggs);
    }

    public void DeserializePrefs(CustomTypeBuffer buffer)
    {
        this.CoinCount = buffer.ReadInt();

        this.DeserializeItemList(buffer, this.DropItems);
        this.DeserializeItemList(buffer, this.ArtEggs);
    }

    private void SerializeItemList(CustomTypeBuffer buffer, List<Item> itemList)
    {
        var length = itemList.Count;

        buffer.WriteInt(length);

        foreach (var item in itemList)
        {
            // Only ids are written, so Count and other item state come from the registered item
            // when the list is loaded.
            buffer.WriteInt(item.Id);
        }
        
    }

    public List<Item> DeserializeItemList(CustomTypeBuffer buffer, List<Item> itemList)
    {
        var length = buffer.ReadInt();

        for (var idx = 0; idx < length; ++idx)
        {
            // Each id is read even if it is unknown, which keeps the buffer position aligned for
            // the next value.
            var itemId = buffer.ReadInt();
            if (DropItemMap.ContainsKey(itemId)) {
                // Items are appended to the list that was passed in, and the list is not cleared
                // first.
                itemList.Add(DropItemMap[itemId]);
            }
        }

        return itemList;
    }
}
