using UnityEngine;

/// <summary>
/// 章マップ上で現在のエリアに立つHARU。
/// </summary>
public class QuestHaruAnimation : MonoBehaviour
{
    ChapterAreaSelectPage page;

    public void Prepare(ChapterAreaSelectPage page)
    {
        this.page = page;
    }

    /// <summary>
    /// 指定エリアの上にHARUを出す。
    /// </summary>
    public void Show(int areaId)
    {
        if (page != null && SingletonMonoBehaviour<UserService>.Instance.AreaMap.ContainsKey(areaId)) {
            AreaSelectItem item = page.FindAreaSelectItem(areaId);
            if (item != null) {
                transform.localPosition = item.HaruPosition;
            }
        }
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
