/*
 * Builds the unit detail page from the UnitDetail prefab under the L2 layer and fills it in one of
 * two modes. Show with readOnly true, which is the default, uses the long-tap mode with editing
 * off. Otherwise the page gets the normal mode, and the unit is read again from UserService by id.
 * PrepareWithUnitList also hands over a list for flicking between units.
 */
using System.Collections.Generic;
using UnityEngine;

public class UnitDetailPage : UnitDetailPageBase {
    public static void Show(Unit unit)
    {
        Show(unit, true);
    }

    public static void Show(Unit unit, bool readOnly)
    {
        var anchor = new Page.Anchor(0, 0, 0, 0);
        var prefab = PreparePrefab("Units/Prefabs", "UnitDetail", Page.manager.L2Object, anchor, false);
        var unitDetailPage = prefab.GetComponent<UnitDetailPage>();
        if (readOnly)
        {
            unitDetailPage.LongTapPrepare(unit, false);
        } else {
            // The editable path passes only the id, so the unit must be a key in UserService's
            // UnitMap.
            unitDetailPage.Prepare(unit.Id);
        }
    }
    public void Prepare(string unitId)
    {
        var unit = SingletonMonoBehaviour<UserService>.Instance.UnitMap[unitId];
        Prepare(unit, DetailType.Normal);
    }

    public void LongTapPrepare(Unit unit, bool isEditable = false)
    {
        this.isEditable = isEditable;
        Prepare(unit, DetailType.LongTap);
    }

    public void PrepareWithUnitList(string unitId, List<Unit> unitList)
    {
        var unit = SingletonMonoBehaviour<UserService>.Instance.UnitMap[unitId];
        Prepare(unit, DetailType.Normal);
        // The list is given after Prepare, so the page already holds the chosen unit when the
        // flick list is set.
        PrepareFlickUnitList(unitList);
    }
}
