using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// カルーセル(UILoopableCarousel)に並ぶ項目の管理
/// 項目を子として作り、渡された順に横へ並べる。並びが変わると onChange を呼ぶ
/// </summary>
public class ItemListManager : MonoBehaviour
{
    /// <summary>
    /// 項目の間隔
    /// </summary>
    public float cellWidth = 640f;

    public Action<List<GameObject>> onChange;

    private List<GameObject> itemList = new List<GameObject>();

    public List<GameObject> ItemList
    {
        get { return itemList; }
    }

    /// <summary>
    /// 項目を子として作る(並べるのはInitialize)
    /// </summary>
    public GameObject CreateItem(GameObject prefab)
    {
        var item = NGUITools.AddChild(gameObject, prefab);
        item.SetActive(true);
        return item;
    }

    /// <summary>
    /// 項目をこの順に並べる
    /// </summary>
    public void Initialize(IEnumerable<GameObject> items)
    {
        itemList = items.Where(item => item != null).ToList();
        for (int i = 0; i < itemList.Count; i++)
        {
            var itemTransform = itemList[i].transform;
            itemTransform.SetAsLastSibling();
            itemTransform.localPosition = new Vector3(i * cellWidth, 0f, 0f);
        }
        if (onChange != null)
        {
            onChange(itemList);
        }
    }

    /// <summary>
    /// 並びを空にする(項目は消さない)
    /// </summary>
    public void Clear()
    {
        itemList = new List<GameObject>();
        if (onChange != null)
        {
            onChange(itemList);
        }
    }
}
