/*
 * Builds one row of title items side by side, spaced by the prefab's widget width, and later
 * destroys the row together with its items.
 */
using System.Collections.Generic;
using API;
using UnityEngine;

public class PlayerTitleListRow : ScrollViewPopupItem
{

    /// <summary>
    /// 二称号分の要素を作成するメソッド
    /// </summary>
    public List<PlayerTitleListItem> Prepare(GameObject prefab, List<Degree> degrees, System.Action<PlayerTitleListItem> onItemClick)
    {
        UIWidget widget = prefab.GetComponent<UIWidget>();
        float sizeX = widget.localSize.x;

        var items = new List<PlayerTitleListItem>();
        degrees.ForEachWithIndex((degree, index) =>
        {
            var newItem = NGUITools.AddChild(this.gameObject, prefab);
            newItem.name = (index + 1).ToString();
            var item = newItem.GetComponent<PlayerTitleListItem>();
            item.transform.localPosition = ItemPosition(sizeX, index);
            item.Prepare(degree, onItemClick);
            items.Add(item);
        });

        // The returned items let the popup update selection frames across every row.
        return items;
    }

    // Item1つ1つの初期位置を返すメソッド
    // sizeに要素1つ分の幅を入れる
    private Vector2 ItemPosition(float size, int index)
    {
        // Centres a two-item row on the row origin: with a width of 200, index 0 lands at x -100
        // and index 1 at x 100.
        return new Vector2(size / 2.0f * -1 + size * index, 0f);
    }

    public void DestroyWithChildren()
    {
        GetComponentsInChildren<PlayerTitleListItem>()
            .ForEach(i => Destroy(i.gameObject));
        Destroy(this.gameObject);
    }
}
