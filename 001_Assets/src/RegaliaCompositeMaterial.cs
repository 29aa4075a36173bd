/*
 * Regalia composite material with rarity, base experience and cost read from parameters.
 * ComputeCompositeCost scales the cost by the regalia's rarity.
 */
using System.Collections.Generic;
using UnityEngine;

public class RegaliaCompositeMaterial : Item
{
    public int RarityId { get; private set; }
    public int BaseExp { get; private set; }
    public int Cost { get; private set; }

    public RegaliaCompositeMaterial(int id, Dictionary<string, object> parameters) : base(ItemType.RegaliaCompositeMaterial, id, 1, string.Empty)
    {
        RarityId = (int)parameters["rarity_id"];
        BaseExp = (int)parameters["base_exp"];
        Cost = (int)parameters["cost"];
    }

    public RegaliaCompositeMaterial(int id) : base(ItemType.RegaliaCompositeMaterial, id, 1, string.Empty)
    {
    }

    public int ComputeCompositeCost(Regalia regalia)
    {
        var cost = Cost * regalia.Rarity.CompositeCostCoef;
        // This rounds up to the next multiple of 100. For example, Cost 150 with coefficient 3
        // gives 450, which becomes 4.5 and rounds up to 5, so the result is 500.
        var rounded = Mathf.CeilToInt(cost / 100.0f) * 100;
        return rounded;
    }
}
