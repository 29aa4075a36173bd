/*
 * Previews what feeding owned material items to a unit would do, either to its level or to its
 * skill level, chosen by compositeType. Prepare fetches both kinds of owned materials from the
 * user's item list, sets the mode and clears the selection. useItemIdCountMap maps item id to use
 * count and is read by every exp and cost computation. Update then sums the experience of the
 * selected materials and simulates level-ups with ComputeLevelAndExpCore against the unit's
 * per-level thresholds. It stores the resulting level, the exp within that level and the exp still
 * missing, which the slider and label-colour helpers read back.
 */
using UnityEngine;
using System.Collections.Generic;

public class CompositeInfo
{
    private UnitCompositionPage page;

    public Unit unit;
    public UnitCompositionPage.CompositeType compositeType;
    public Dictionary<int, Item> compositeMaterialMap;
    public Dictionary<int, Item> skillMaterialMap;
    /// <summary>
    /// Every key must also exist in the material map of the current mode, otherwise the indexer
    /// lookups in the Compute methods throw KeyNotFoundException.
    /// </summary>
    public Dictionary<int, int> useItemIdCountMap;

    public int acquiringExp;
    public int cost;
    public int increasedExp;
    /// <summary>
    /// Exp still needed to reach the level after the composited one; written by Update in both
    /// modes.
    /// </summary>
    public int restExp;
    public float sliderUpScale;

    public int compositedLevel; // 合成後のレベル
    public int compositedExp; // 合成後の経験値
    public int compositedSkillLevel;
    public int compositedSkillExp;

    private readonly Color LEVEL_UP_COLOR = new Color(0.13725491f, 1f, 0.6666667f);

    /// <summary>
    /// Prepare must run before Update, because the material maps and useItemIdCountMap stay null
    /// until then.
    /// </summary>
    public CompositeInfo(UnitCompositionPage page, Unit unit)
    {
        this.page = page;
        this.unit = unit;
    }

    /// <summary>
    /// Used by ComputeLevelFromTotalExp, which only calls ComputeLevelAndExpCore and reads no
    /// fields.
    /// </summary>
    public CompositeInfo() { }

    public Dictionary<int, Item> MaterialMap
    {
        get
        {
            return compositeType == UnitCompositionPage.CompositeType.Level
                       ? compositeMaterialMap
                       : skillMaterialMap;
        }
    }

    public bool WillLevelUp
    {
        get
        {
            return compositeType == UnitCompositionPage.CompositeType.Level
                ? compositedLevel > unit.Level
                : compositedSkillLevel > unit.SkillLevel;
        }
    }

    public bool IsMaxLevel
    {
        get
        {
            // Always compares against the awakened level cap, whatever compositeType is.
            return compositedLevel >= unit.AwakeMaxLevel;
        }
    }

    public bool IsMaxSkillLevel
    {
        get
        {
            return compositedSkillLevel >= unit.SkillMaxLevel;
        }
    }

    public Color LevelLabelColor
    {
        get
        {
            // Overwritten in both branches below, so this white is never returned.
            var color = new Color(255f / 255, 255f / 255, 255f / 255);
            if (compositeType == UnitCompositionPage.CompositeType.Level)
            {
                color = compositedLevel >= unit.AwakeMaxLevel
                            ? Unit.MAX_LEVEL_LABEL_COLOR 
                            : LEVEL_UP_COLOR;
            }
            else
            {
                color = compositedSkillLevel >= unit.Master.ActiveSkillResponse.MaxLevel
                            ? Unit.MAX_LEVEL_LABEL_COLOR
                            : LEVEL_UP_COLOR;
            }
            return color;
        }
    }

    public void Prepare(UnitCompositionPage.CompositeType compositeType)
    {
        this.compositeType = compositeType;
        // Both maps are fetched regardless of mode, so MaterialMap can serve either one. The
        // selection is reset, so counts from an earlier preparation are dropped.
        compositeMaterialMap = FetchMaterialMap(UnitCompositionPage.CompositeType.Level);
        skillMaterialMap = FetchMaterialMap(UnitCompositionPage.CompositeType.Skill);
        useItemIdCountMap = new Dictionary<int, int>();
        Update();
    }

    public int[] ComputeLevelAndExp(UnitCompositionPage.CompositeType compositeType, int acquiringExp)
    {
        if (compositeType == UnitCompositionPage.CompositeType.Level)
        {
            return ComputeLevelAndExpCore(
                acquiringExp,
                unit.Level,
                unit.Exp,
                unit.AwakeMaxLevel,
                level => unit.NextExpFor(level)
            );
        }
        else
        {
            return ComputeLevelAndExpCore(
                acquiringExp,
                unit.SkillLevel,
                unit.SkillExp,
                unit.SkillMaxLevel,
                level => unit.NextSkillExpFor(level)
            );
        }
    }

    private int[] ComputeLevelAndExpCore(
        int acquiringExp, int level, int baseExp, int levelLimit, System.Func<int, int> nextExpForDelegate)
    {
        // Example: level 3, baseExp 40, acquiringExp 100, with thresholds 50 for level 3, 80 for
        // level 4 and 100 for level 5. 140 reaches 50, leaving 90 to carry at level 4. 90 reaches
        // 80, leaving 10 at level 5. 10 is below 100, so the result is {5, 10}.
        var lv = level;
        var exp = baseExp;
        var ace = acquiringExp;

        var nextExp = nextExpForDelegate(level);
        while (ace > 0)
        {
            exp += ace;
            if (exp >= nextExp)
            {
                ace = exp - nextExp;
                lv += 1;
                // Exp restarts at zero and the carried surplus is added at the top of the next
                // pass.
                exp = 0;
                nextExp = nextExpForDelegate(lv);

                // At the cap, the loop stops with exp 0 and any surplus in ace is discarded.
                if (lv >= levelLimit) break;
            }
            else
            {
                ace = 0;
            }
        }
        // Index 0 is the level reached, index 1 the exp accumulated inside that level.
        return new int[] { lv, exp };
    }

    public float ComputeSliderUpValue(UnitCompositionPage.CompositeType compositeType)
    {
        if (compositeType == UnitCompositionPage.CompositeType.Level)
        {
            return ComputeSliderUpValueCore(
                compositedLevel,
                compositedExp,
                unit.AwakeMaxLevel,
                level => unit.NextExpFor(level)
            );
        }
        else
        {
            return ComputeSliderUpValueCore(
                compositedSkillLevel,
                compositedSkillExp,
                unit.SkillMaxLevel,
                level => unit.NextSkillExpFor(level)
            );
        }
    }

    public float ComputeSliderUpValueCore(
        int compositedLevel, int compositedExp, int maxLevel, System.Func<int, int> nextExpForDelegate)
    {
        // At or above the cap the bar is shown full.
        if (compositedLevel >= maxLevel)
        {
            return 1f;
        }
        else
        {
            var nextExp = nextExpForDelegate(compositedLevel);
            // Fraction of the current level's threshold, e.g. 10 exp of 100 gives 0.1.
            return (float)compositedExp / (float)nextExp;
        }
    }

    public void Update()
    {
        if (compositeType == UnitCompositionPage.CompositeType.Level)
        {
            acquiringExp = ComputeLvUpExp();
            // Cost scales with the unit's current level, not with the composited level.
            cost = ComputeLvUpCost(unit.Level);
            var computedValues = ComputeLevelAndExp(UnitCompositionPage.CompositeType.Level, acquiringExp);
            compositedLevel = computedValues[0];
            compositedExp = computedValues[1];
            // With the example above, 100 - 10 = 90 exp still missing.
            restExp = unit.NextExpFor(compositedLevel) - compositedExp;
        }
        else
        {
            // Skill mode leaves cost untouched; ComputeSkillUpCost is separate.
            acquiringExp = ComputeSkillUpExp();
            var computedValues = ComputeLevelAndExp(UnitCompositionPage.CompositeType.Skill, acquiringExp);
            compositedSkillLevel = computedValues[0];
            compositedSkillExp = computedValues[1];
            restExp = unit.NextSkillExpFor(compositedSkillLevel) - compositedSkillExp;
        }
    }

    private int ComputeLvUpExp()
    {
        var exp = 0;
        foreach (var itemId in useItemIdCountMap.Keys)
        {
            var count = useItemIdCountMap[itemId];
            var material = (UnitCompositeMaterial)compositeMaterialMap[itemId];
            var baseExp = material.BaseExp;
            var evolveAttr = Unit.Attribute.Find(material.AttributeId);
            // A material whose attribute matches the unit's attribute adds its AttributeBonus to
            // each item's exp.
            if (unit.Attr == evolveAttr)
            {
                baseExp += material.AttributeBonus;
            }
            var itemExp = baseExp * count;
            exp += itemExp;
        }
        return exp;
    }

    private int ComputeSkillUpExp()
    {
        var exp = 0;
        foreach (var pair in useItemIdCountMap)
        {
            var itemId = pair.Key;
            var count = pair.Value;
            var material = (UnitSkillMaterial)skillMaterialMap[itemId];
            exp += material.BaseExp * count;
        }
        return exp;
    }

    public int ComputeLvUpCost(int baseLevel)
    {
        var cost = 0;
        foreach (var itemId in useItemIdCountMap.Keys)
        {
            var count = useItemIdCountMap[itemId];
            var material = (UnitCompositeMaterial)compositeMaterialMap[itemId];
            // The multiplier grows by 10% every five unit levels. Cost 100 at level 12 gives
            // floor(2.4) = 2, so 1.2 and 120 per item. Rounding up happens per item before
            // multiplying by count.
            var itemCost = Mathf.CeilToInt(material.Cost * (1 + Mathf.Floor(baseLevel / 5f) / 10));
            cost += itemCost * count;
        }
        return cost;
    }

    public int ComputeSkillUpCost()
    {
        var cost = 0f;
        foreach (var pair in useItemIdCountMap)
        {
            var itemId = pair.Key;
            var count = pair.Value;
            var material = (UnitSkillMaterial)skillMaterialMap[itemId];
            // Costs are summed as floats and floored once at the end, e.g. BaseExp 30, count 2,
            // CostRate 0.5 gives 30.
            var itemCost = material.BaseExp * count * material.CostRate;
            cost += itemCost;
        }
        return Mathf.FloorToInt(cost);
    }

    public Dictionary<int, Item> FetchMaterialMap(UnitCompositionPage.CompositeType compositeType)
    {
        var materialMap = new Dictionary<int, Item>();
#pragma warning disable 0429
        var itemType = compositeType == UnitCompositionPage.CompositeType.Level ? ItemType.UnitCompositeMaterial : ItemType.UnitSkillMaterial;
#pragma warning restore 0429
        foreach (var item in SingletonMonoBehaviour<UserService>.Instance.ItemList)
        {
            // Only items with a positive count are kept. A repeated item Id would make Add throw.
            if (item.ItemType == itemType && item.Count > 0)
                materialMap.Add(item.Id, item);
        }
        return materialMap;
    }

    /// <summary>
    /// Gives the level a unit would reach from level 1 with 0 exp after gaining acquiringExp in
    /// total, capped at AwakeMaxLevel.
    /// </summary>
    public static int ComputeLevelFromTotalExp(Unit unit, int acquiringExp)
    {
        var compositeInfo = new CompositeInfo();
        var computedValues = compositeInfo.ComputeLevelAndExpCore(
            acquiringExp,
            1,
            0,
            unit.AwakeMaxLevel,
            level => unit.NextExpFor(level)
        );
        return computedValues[0];
    }
}
