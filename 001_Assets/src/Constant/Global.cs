namespace Constant
{
    /// <summary>
    /// マルチ画面の共通定数.
    /// </summary>
    public static class Global
    {
    }
}
