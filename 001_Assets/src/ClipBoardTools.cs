/// <summary>
/// クリップボード (端末のクリップボードが無い環境ではアプリ内に持つ)
/// </summary>
public static class ClipBoardTools
{
    private static string text = string.Empty;

    public static string ClipBoard
    {
        get { return text; }
        set { text = value ?? string.Empty; }
    }
}
