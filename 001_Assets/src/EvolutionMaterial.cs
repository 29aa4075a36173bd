/*
 * Item subtype for evolution materials. Both constructors fix the item type, the id and a count of
 * 1, and the parameter dictionary is ignored.
 */
using System.Collections.Generic;

public class EvolutionMaterial : Item
{
    public EvolutionMaterial(int id, Dictionary<string, object> parameters) : base(ItemType.EvolutionMaterial, id, 1, string.Empty)
    {
        // The base constructor already received ItemType.EvolutionMaterial, so this assignment
        // sets the same value again.
        ItemType = ItemType.EvolutionMaterial;
    }

    public EvolutionMaterial(int id) : base(ItemType.EvolutionMaterial, id, 1, string.Empty)
    {
    }
}
