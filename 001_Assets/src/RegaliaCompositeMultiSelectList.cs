/*
 * Material selection list for regalia enhancement, built from the user's regalias that pass
 * ItemFilter, with filtering switched off. Rows are sorted through CompareStatic using quality,
 * rarity and level (ascending) and the default comparer, then handed to the base list. Cost and
 * experience come from the selected rows. Once the preview is at maximum level, every unselected
 * row is locked so no further material can be picked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


/**
 * レガリア合成画面 素材選択一覧
 */
public class RegaliaCompositeMultiSelectList : RegaliaMultiSelectList
{
    public override void PrepareItemList()
    {
        this.IsFilterEnabled = false;

        var list = SingletonMonoBehaviour<UserService>.Instance.RegaliaMap.Values.Where(this.ItemFilter).ToList();
        RegaliaSortSetting.RegaliaComparer[] comparer =
        {
            RegaliaSortSetting.RegaliaComparer.QualityAsc,
            RegaliaSortSetting.RegaliaComparer.RarityAsc,
            RegaliaSortSetting.RegaliaComparer.LevelAsc,
            RegaliaSortSetting.RegaliaComparer.Default
        };
        list.Sort((a, b) => RegaliaSortSetting.CompareStatic(a, b, comparer));

        List<RegaliaListRow> rowList = new List<RegaliaListRow>();
        for (int i = 0; i < list.Count; ++i)
        {
            var regalia = list[i];
            
            var itemObject = this.CreateListItemObject();
            RegaliaListRow row = itemObject.GetComponent<RegaliaListRow>();
            row.Prepare(regalia);
            rowList.Add(row);
        }

        this.PrepareItemList(rowList);
        this.UpdateNumberLabel();
        this.Reposition();
    }

    public override SelectBadgePart GetBadgePart(RegaliaListRow item)
    {
        return item.SelectBadgePart;
    }

	/** 素材選択時に一旦の合計コストと経験値を算出する, この結果を基に強化後のレガリアを算出 */
	public void ComputeCostAndExp(Regalia baseRegalia, ref int cost, ref int exp)
	{
		cost = 0;
		exp = 0;
        
        // Each selected regalia counts once, and both its cost and its experience depend on the
        // base regalia.
        for (var i = 0; i < this.SelectedItemList.Count; ++i)
        {
			var row = this.SelectedItemList[i];
            cost += row.target.ComputeCompositeCost(baseRegalia);
			exp += row.target.ComputeCompositeExp(baseRegalia);
        }
	}

    /** 合成素材選択時、プロパティ群が更新された時呼び出される */
    public void UpdateCompositeInfo(RegaliaCompositeInfo compositeInfo)
    {
        if (compositeInfo.IsMaxLevel)
        {
            foreach (var itemRow in ItemList)
            {
                if (!SelectedItemList.Contains(itemRow))
                {
                    itemRow.SetLock("これ以上選択できません");
                }
            }
        } else {
            // Below maximum level, every row's lock is cleared, whether the row is selected or
            // not.
            foreach (var itemRow in ItemList)
            {
                itemRow.SetLock(null);
            }
        }
    }

    void OnEnable()
    {
        this.Reposition();
    }
}
