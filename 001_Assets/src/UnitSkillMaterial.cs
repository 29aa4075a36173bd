/*
 * Unit skill material with rarity and base experience read from parameters. The id-only
 * constructor leaves both at 0.
 */
using System.Collections.Generic;

public class UnitSkillMaterial : Item
{
    public int RarityId { get; private set; }
    public int BaseExp { get; private set; }

    public float CostRate { get; private set; }

    public UnitSkillMaterial(int id, Dictionary<string, object> parameters) : base(ItemType.UnitSkillMaterial, id, 1, string.Empty)
    {
        // Both keys must be present and boxed as int, otherwise the lookup or the unboxing throws.
        RarityId = (int) parameters["rarity_id"];
        BaseExp = (int) parameters["base_exp"];
        ItemType = ItemType.UnitSkillMaterial;
    }

    public UnitSkillMaterial(int id) : base(ItemType.UnitSkillMaterial, id, 1, string.Empty)
    {
    }
}
