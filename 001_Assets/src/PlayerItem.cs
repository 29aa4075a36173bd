/*
 * Player item whose grade, target key and effect are read from parameters. The id-only constructor
 * leaves those fields at their defaults.
 */
using System.Collections.Generic;

public class PlayerItem : Item
{
    public int Grade { get; private set; }
    public string TargetKey { get; private set; }
    public int Effect { get; private set; }

    public PlayerItem(int id, Dictionary<string, object> parameters) : base(ItemType.PlayerItem, id, 1, string.Empty)
    {
        // Each key must exist and be boxed as exactly int or string, or the lookup or cast throws.
        Grade = (int) parameters["grade"];
        TargetKey = (string) parameters["target_key"];
        Effect = (int) parameters["effect"];
        ItemType = ItemType.PlayerItem;
    }

    public PlayerItem(int id) : base(ItemType.PlayerItem, id, 1, string.Empty)
    {
    }
}
