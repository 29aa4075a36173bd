/*
 * Item subtype for regalia evolution materials. Both constructors set only the type, the id and a
 * count of 1, and parameters are ignored.
 */
using System.Collections.Generic;

public class RegaliaEvolutionMaterial : Item
{
    public RegaliaEvolutionMaterial(int id, Dictionary<string, object> parameters) : base(ItemType.RegaliaEvolutionMaterial, id, 1, string.Empty)
    {
    }

    public RegaliaEvolutionMaterial(int id) : base(ItemType.RegaliaEvolutionMaterial, id, 1, string.Empty)
    {
    }
}
