/*
 * Describes a stamp by id, asset name and sprite index, built either from a typed response or a
 * raw dictionary. The sprite is loaded through ResourceService using a path and name derived from
 * those fields.
 */
using System.Collections.Generic;

using API;
using UnityEngine;

public class Stamp
{
    public Stamp(
        UserStampResponse stampResponse)
    {
        this.Id = stampResponse.Id;
        this.AssetName = stampResponse.AssetName;
        this.SpriteId = stampResponse.SpriteId;
    }

    public Stamp(Dictionary<string, object> stampResponse)
    {
        // Direct casts require the keys to exist and the values to be boxed int and string, or the
        // constructor throws.
        this.Id        = (int)   stampResponse["id"];
        this.AssetName = (string)stampResponse["asset_name"];
        this.SpriteId  = (int)   stampResponse["sprite_id"];
    }

    public int Id { get; private set; }
    public string AssetName { get; private set; }
    public int SpriteId { get; private set; }

    public string AssetPath
    {
        get { return string.Format("Sprites/Common/{0}", this.AssetName); }
    }

    public string SpriteName
    {
        // AssetName "stamp" with SpriteId 3 gives "stamp_3", loaded from "Sprites/Common/stamp".
        get { return string.Format("{0}_{1}", this.AssetName, this.SpriteId); }
    }

    public Sprite Sprite
    {
        get { return SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite(this.AssetPath, this.SpriteName); }
    }

    public static Stamp getStamp(int stampId) {
        // The stamp comes from UserService's StampMap by id.
        return SingletonMonoBehaviour<UserService>.Instance.StampMap[stampId];
    }

    public static explicit operator Stamp(UserStampResponse response)
    {
        return new Stamp(response);
    }
}
