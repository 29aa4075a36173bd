/*
 * Unit composite material whose attribute, rarity, base experience, attribute bonus and cost come
 * from the parameter dictionary. The id-only constructor leaves all five fields at 0.
 */
using System.Collections.Generic;

public class UnitCompositeMaterial : Item
{
    public int AttributeId { get; private set; }
    public int RarityId { get; private set; }
    public int BaseExp { get; private set; }
    public int AttributeBonus { get; private set; }
    public int Cost { get; private set; }

    public UnitCompositeMaterial(int id, Dictionary<string, object> parameters) : base(ItemType.UnitCompositeMaterial, id, 1, string.Empty)
    {
        // Each of the five keys must be present and boxed as int, otherwise the lookup or the
        // unboxing throws.
        AttributeId = (int) parameters["attribute_id"];
        RarityId = (int) parameters["rarity_id"];
        BaseExp = (int) parameters["base_exp"];
        AttributeBonus = (int) parameters["attribute_bonus"];
        Cost = (int) parameters["cost"];
        ItemType = ItemType.UnitCompositeMaterial;
    }

    public UnitCompositeMaterial(int id) : base(ItemType.UnitCompositeMaterial, id, 1, string.Empty)
    {
    }
}
