/*
 * Regalia unlock item tied to a rarity read from parameters. It also offers a lookup of fixed
 * display names for rarities 3 to 5.
 */
using System.Collections.Generic;

public class RegaliaUnlockItem : Item
{
    static readonly Dictionary<int, string> ITEM_NAME_MAP = new Dictionary<int, string>() {
        {
            3, "解放の証（★★★）"
        }, {
            4, "解放の証（★★★★）"
        }, {
            5, "解放の証（★★★★★）"
        }
    };

    public int RarityId { get; private set; }

    public RegaliaUnlockItem(int id, Dictionary<string, object> parameters) : base(ItemType.RegaliaUnlockItem, id, 1, string.Empty)
    {
        RarityId = (int)parameters["rarity_id"];
    }

    public static string GetItemName(int rarityId)
    {
        // Other rarities, such as 2, return an empty string instead of throwing.
        if (ITEM_NAME_MAP.ContainsKey(rarityId))
        {
            return ITEM_NAME_MAP[rarityId];
        }
        return string.Empty;
    }
}
