/*
 * Builds unit icon paths from a master id. For example, 12 gives "Units/Icon/12" and the lowercase
 * bundle path "units/icon/12".
 */
using UnityEngine;

public static class UnitAssetPath
{
    public static readonly string EmptyIconPath = "Units/Icon/Empty";

    public static string GetIcon(int masterId)
    {
        return string.Format("Units/Icon/{0}", masterId);
    }

    public static string GetIconAssetBundle(int masterId)
    {
        return string.Format("units/icon/{0}", masterId);
    }
}
