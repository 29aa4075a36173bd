/*
 * Fills a grid's stamp slots from a stamp sequence. Prepare gives every slot the observer and its
 * stamp, or null past the end of the sequence, while UpdateStamps replaces stamps only at indices
 * that exist in both the sequence and the slots.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Collections;

public class StampSelectGrid : MonoBehaviour
{
    [SerializeField]
    private UIGrid grid;

    [SerializeField]
    List<StampSelectItem> itemList;
    public List<StampSelectItem> ItemList
    {
        get { return itemList; }
    }

    void Awake()
    {
        // An empty serialized list is filled with every StampSelectItem under this object,
        // inactive ones included. OnValidate reruns this check in the Editor.
        if (itemList == null || itemList.Count == 0)
        {
            itemList = new List<StampSelectItem>();
            GetComponentsInChildren(true, itemList);
        }
    }

    //Unity EditorでScript変えたときに呼び出される
    void OnValidate()
    {
        Awake();
    }

    public void Prepare(IStampSelectObserver observer, IEnumerable<Stamp> stamps)
    {
        for (int i = 0; i < itemList.Count; i++)
        {
            var selectItem = itemList[i];
            // ElementAtOrDefault returns null past the end of the sequence, which empties that
            // slot.
            var stamp = stamps.ElementAtOrDefault(i);
            selectItem.Prepare(observer, stamp);
        }
    }

    public void UpdateStamps(IEnumerable<Stamp> stamps)
    {
        // The stamps sequence is enumerated again for each index, so a lazy sequence is evaluated
        // repeatedly.
        var count = stamps.Count();
        for (int i = 0; i < count; i++) {
            var stamp = stamps.ElementAtOrDefault(i);
            // Stamps beyond the slot count are skipped, and slots beyond the stamp count keep
            // their old stamp.
            if (i >= itemList.Count) {
                continue;
            }

            var itemStamp = itemList[i];
            itemStamp.SetStamp(stamp);
        }
    }
   
}
