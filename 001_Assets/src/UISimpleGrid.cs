/*
 * A UIGrid that lays out the list given to Initialize instead of its own transform children. The
 * list is kept by reference and repositioned immediately.
 */
using UnityEngine;
using System.Collections.Generic;
using UniLinq;

public class UISimpleGrid : UIGrid
{
    private List<Transform> itemTransformList = new List<Transform>();

    public void Initialize(List<Transform> itemList)
    {
        this.itemTransformList = itemList;
        this.Reposition();
    }


    public override List<Transform> GetChildList()
    {
        return this.itemTransformList;
    }
}
