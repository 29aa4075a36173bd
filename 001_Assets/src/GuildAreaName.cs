/// <summary>
/// Maps area index 1, 2 or 3 to its base label. Any other value, including 0 (None), yields an
/// empty string.
/// </summary>
public static class GuildAreaName
{
    private enum AreaIndex
    {
        None,
        A,
        B,
        C
    }

    public static string AreaIndexToString(int baseIndex)
    {
        switch(baseIndex){
            case (int)AreaIndex.A:
            return "拠点A";
            case (int)AreaIndex.B:
            return "拠点B";
            case (int)AreaIndex.C:
            return "拠点C";
        }
        return string.Empty;
    }
}
