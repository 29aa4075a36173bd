/// <summary>
/// Pairs an asset path with a sprite name; a value counts as empty whenever its asset path is null
/// or empty, whatever its sprite name holds.
/// </summary>
public struct SpritePath
{
    public SpritePath(string assetPath, string spriteName)
    {
        this.AssetPath = assetPath;
        this.SpriteName = spriteName;
    }

    /// <summary>
    /// Sentinel Value（空）
    /// </summary>
    public static readonly SpritePath Empty = new SpritePath(string.Empty, null);
    public string AssetPath { get; set; }
    public string SpriteName { get; set; }

    public bool IsEmpty
    {
        get { return string.IsNullOrEmpty(this.AssetPath); }
    }
}
