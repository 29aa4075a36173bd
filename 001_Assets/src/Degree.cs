/*
 * Holds a player title's id, name and asset name, built from a DegreeResponse or from raw values,
 * and builds its asset bundle path under Items/Degree/. Selected compares this degree with the one
 * the current player has set.
 */
using System.Collections.Generic;
using API;

public class Degree
{
    private static readonly string ASSET_NAME_KEY = "asset_name";

    #region Instance Properties

    public int Id { get; private set; }
    public string Name { get; private set; }
    public string AssetName { get; private set; }
    #endregion

    public Degree(DegreeResponse response) : this(response.Id, response.Name, response.AssetName)
    {
    }

    public Degree(int id, string name, string assetName)
    {
        Id = id;
        Name = name;
        AssetName = assetName;
    }

    /// <summary>
    /// Overwrites all three values in place, so every holder of this instance sees the change.
    /// </summary>
    public void UpdateFromDegreeResponse(DegreeResponse response)
    {
        Id = response.Id;
        Name = response.Name;
        AssetName = response.AssetName;
    }

    public string AssetBundleFilePath()
    {
        return AssetBundleFilePath(AssetName);
    }

    /// <summary>
    /// Returns an empty string when asset_name is missing; otherwise the value's ToString() is
    /// used, so a null value stored there throws.
    /// </summary>
    public static string AssetBundleFilePath(Dictionary<string, object> parameters)
    {
        if (!parameters.ContainsKey(ASSET_NAME_KEY))
        { 
            return string.Empty;
        }
        return AssetBundleFilePath(parameters[ASSET_NAME_KEY].ToString());
    }

    /// <summary>
    /// For example, an asset name "abc" gives "Items/Degree/abc".
    /// </summary>
    public static string AssetBundleFilePath(string assetName)
    {
        return string.Format("Items/Degree/{0}", assetName);
    }

    #region AssetBundle Properties

    /// <summary>
    /// Reads none of this instance's fields, so every Degree returns the same path.
    /// </summary>
    public string AssetBundlePath
    {
        get
        {
            return AssetPath.GetItem(ItemType.Degree, -1);
        }
    }

    #endregion

    public bool Selected
    {
        get
        {
            // Reads the player from the UserService singleton on each access, so the result
            // follows later changes to the player's degree.
            return this.Id == SingletonMonoBehaviour<UserService>.Instance.Player.Degree.Id;
        }
    }
}
