using UnityEngine;

/// <summary>
/// NGUI のスクロールビューの拡張
/// </summary>
public static class UIScrollViewExtensions
{
    /// <summary>
    /// 縦の位置 (0 = 一番上 .. 1 = 一番下、スクロールバーの値) へ移動する
    /// </summary>
    public static void MovePositionY(this UIScrollView scrollView, float position)
    {
        scrollView.SetDragAmount(0f, Mathf.Clamp01(position), true);
    }

    /// <summary>
    /// 中のグリッドの index 番目の項目がある行を一番上に出す (出しきれないときは一番下まで)
    /// </summary>
    public static void MoveIndexRow(this UIScrollView scrollView, int index)
    {
        UIGrid grid = scrollView.GetComponentInChildren<UIGrid>();
        if (grid == null || index < 0)
        {
            return;
        }
        int count = grid.GetChildList().Count;
        int row;
        int rowCount;
        if (grid.arrangement == UIGrid.Arrangement.Horizontal)
        {
            int perLine = grid.maxPerLine > 0 ? grid.maxPerLine : count;
            row = perLine > 0 ? index / perLine : 0;
            rowCount = perLine > 0 ? (count + perLine - 1) / perLine : 0;
        }
        else
        {
            row = grid.maxPerLine > 0 ? index % grid.maxPerLine : index;
            rowCount = grid.maxPerLine > 0 ? Mathf.Min(count, grid.maxPerLine) : count;
        }
        float span = rowCount * grid.cellHeight - scrollView.panel.GetViewSize().y;
        if (span <= 0f)
        {
            return;
        }
        scrollView.MovePositionY(row * grid.cellHeight / span);
    }
}
