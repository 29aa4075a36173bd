/*
 * Scroll list of material items, each row with its own counter, used for regalia enhancement.
 * Prepare builds one row per item and wires each row to onChange. Cost and experience are summed
 * over rows with a positive count, and plus buttons are disabled once the preview reaches maximum
 * level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


/** 
 * 素材選択用リスト
 */
public class RegaliaCompositeMaterialList : VariableScrollViewBase<ItemCountIncrementRow>
{
/// <summary>
/// Each row receives the value this field holds when its prepare callback runs; reassigning it
/// later does not reach rows already prepared.
/// </summary>
public System.Action<ItemCountIncrementRow> onChange;


    public void Prepare(List<Item> items)
    {
        this.Prepare(
            items.Count,
            (i, row) => {
                row.Prepare(items[i]);
                row.onChange = this.onChange;
            }
        );
    }
    
    /** インクリメントリストを空の状態にする */
    public void ResetSelection()
    {
        foreach (var row in this.ItemList)
        {
            row.Clear(false);
        }
    }
    
    /** 選ばれているアイテムの数を取得 */
    public bool IsSelected()
    {
        return ItemList.Any(row => row.Count > 0);
    }

    /** 合成に必要なコスト, 経験値, レアリティによって変化 */
    public void ComputeCostAndExp(Regalia baseRegalia, ref int cost, ref int exp)
    {
        cost = 0;
        exp = 0;
        
        for (var i = 0; i < this.ItemList.Count; ++i)
        {
            var row = this.ItemList[i];
            if (row.Count <= 0) continue;
            
            // Two of a material with BaseExp 100 add 200 exp, plus twice its per-item cost for
            // this base regalia.
            var item = (RegaliaCompositeMaterial)row.Item;
            cost += item.ComputeCompositeCost(baseRegalia) * row.Count;
            exp += item.BaseExp * row.Count;
        }
    }

    /** 各アイテムカウンター用 ＋ ボタン押下時の挙動を変更する時に使用 */
    public void UpdateCompositeInfo(RegaliaCompositeInfo compositeInfo)
    {
        foreach (var row in this.ItemList)
        {
            row.ChangePlusButtonEnable(!compositeInfo.IsMaxLevel);
        }
    }

    void OnEnable()
    {
        this.Reposition();
    }
}
