using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 報酬獲得の演出(アイコン・名前・数を出して拡大表示する)
/// </summary>
public class MissionBonusItem : MonoBehaviour
{
    private Transform GetItemTransform
    {
        get { return transform.Find("PopUp/GetItem"); }
    }

    public bool IsActive
    {
        get { return gameObject.activeSelf; }
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// 報酬アイテムを表示する
    /// </summary>
    public void SetItem(Item item)
    {
        SetView("報酬GET!", Item.FindSprite(item.ItemType, item.Id, item.Params), string.Format("{0}×{1}", item.Name, item.Count));
    }

    /// <summary>
    /// スコア達成報酬を表示する(アイコンは先頭の報酬)
    /// </summary>
    public void SetBonus(List<API.ScoreAchievementBonusResponse> bonusList)
    {
        if (bonusList == null || bonusList.Count == 0)
        {
            return;
        }
        var first = bonusList[0].Item;
        var names = bonusList.Select(bonus => string.Format("{0}×{1}", bonus.Item.Name, bonus.Count));
        SetView("達成報酬GET!", Item.FindSprite((ItemType)first.TypeId, first.ChildMasterId, first.Params), string.Join("\n", names.ToArray()));
    }

    /// <summary>
    /// 出現演出を再生する
    /// </summary>
    public void PlayAnimation()
    {
        Show();
        var tween = GetItemTransform.GetComponent<TweenScale>();
        if (tween != null)
        {
            tween.ResetToBeginning();
            tween.PlayForward();
        }
    }

    private void SetView(string title, Sprite icon, string itemName)
    {
        var getItem = GetItemTransform;
        getItem.Find("Title").GetComponent<UILabel>().text = title;
        getItem.Find("ItemIcon").GetComponent<UI2DSprite>().sprite2D = icon;
        getItem.Find("ItemName").GetComponent<UILabel>().text = itemName;
    }
}
