/*
 * Extension methods on UI2DSprite. LazyLoad attaches or reuses one LazyLoadSprite on the sprite's
 * object and starts loading, while LoadSprite assigns the sprite synchronously. Overloads without
 * a sprite name pass null, and SpritePath overloads unpack its fields.
 */
using UnityEngine;

public static class LazyLoadUtility
{
    public static LazyLoadSprite LazyLoad(this UI2DSprite source, string assetPath, string spriteName)
    {
        // Returns null without adding a component when there is no target or no asset path.
        if (source == null) { return null; }
        if (string.IsNullOrEmpty(assetPath)) { return null; }

        var lazyLoadSprite = NGUITools.AddMissingComponent<LazyLoadSprite>(source.gameObject);
        lazyLoadSprite.Load(assetPath, spriteName);
        return lazyLoadSprite;
    }

    public static LazyLoadSprite LazyLoad(this UI2DSprite source, string assetPath)
    {
        return source.LazyLoad(assetPath, null);
    }

    public static LazyLoadSprite LazyLoad(this UI2DSprite source, SpritePath spritePath)
    {
        return source.LazyLoad(spritePath.AssetPath, spritePath.SpriteName);
    }

    public static UI2DSprite LoadSprite(this UI2DSprite source, string assetPath, string spriteName)
    {
        // In these cases source is returned unchanged and keeps any current sprite.
        if (source == null) { return source; }
        if (string.IsNullOrEmpty(assetPath)) { return source; }
        source.sprite2D = ResourceService.Instance.LoadSprite(assetPath, spriteName);
        return source;
    }

    public static UI2DSprite LoadSprite(this UI2DSprite source, string assetPath)
    {
        return source.LoadSprite(assetPath, null);
    }

    public static UI2DSprite LoadSprite(this UI2DSprite source, SpritePath spritePath)
    {
        return source.LoadSprite(spritePath.AssetPath, spritePath.SpriteName);
    }
}
