/*
 * Builds a realm icon name from its id, for example 3 gives "GuildRealm3".
 */
using UnityEngine;

public static class RealmAssetPath
{
    public static class Atlas
    {
        public static string GetIcon(int realmId)
        {
            return string.Format("GuildRealm{0}", realmId);
        }
    }
}
