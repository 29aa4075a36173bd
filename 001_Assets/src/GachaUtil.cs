/*
 * Collects the distinct gacha interfaces from the user service's gacha map, optionally only
 * spotlighted ones, and returns them sorted by master tab index.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class GachaUtil {

    public static List<GachaInterface> PrepareGachaInterfaces(bool spotlightOnly)
    {
        var gachaUIs = new List<GachaInterface>();
        foreach (var gacha in SingletonMonoBehaviour<UserService>.Instance.GachaMap.Values)
        {
            if (spotlightOnly && !gacha.Spotlight)
            {
                continue;
            }
            // Entries are matched by master Id, so gachas sharing one interface give one entry,
            // and the first gacha met supplies it.
            var gachaIds = gachaUIs.Select(gachaInterface => gachaInterface.Master.Id).ToList();
            if (!gachaIds.Contains(gacha.Interface.Master.Id))
            {
                gachaUIs.Add(gacha.Interface);
            }
        }
        gachaUIs = gachaUIs.OrderBy(gachaUI => gachaUI.Master.TabIndex).ToList();
        return gachaUIs;
    }

}
