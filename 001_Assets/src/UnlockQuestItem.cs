/*
 * Quest unlock item whose unlock kind and available minutes come from parameters. The raw type id
 * is kept alongside its enum form.
 */
using System.Collections.Generic;

public class UnlockQuestItem : Item
{
    public int TypeId { get; private set; }
    public UnlockType Type { get; private set; }
    public int AvailableMinutes { get; private set; }
    
    public UnlockQuestItem(int id, Dictionary<string, object> parameters) : base(ItemType.UnlockQuestItem, id, 1, string.Empty)
    {
        AvailableMinutes = (int) parameters["available_minute"];
        TypeId = (int) parameters["type"];
        // The cast accepts any int, so a type outside 1 to 5 becomes an unnamed UnlockType value
        // instead of failing.
        Type = (UnlockType)TypeId;
        ItemType = ItemType.UnlockQuestItem;
    }

    public enum UnlockType
    {

        Zeru = 1,
        CompositeMaterial = 2,
        EvolutionMaterial = 3,
        CompositeSkillMaterial = 4,
        AbilityItem = 5,
    }
}
