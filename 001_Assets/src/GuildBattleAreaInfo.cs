/*
 * Fills the area detail panel once. For each area number from 1 to `AREA_MAX`, it fetches that
 * area's detail data and hands it to the matching item, which draws it right away.
 */
using System.Collections.Generic;
using UnityEngine;

public class GuildBattleAreaInfo : MonoBehaviour
{
    # region Field

    [SerializeField]
    private List<GuildBattleAreaInfoItem> areaItems; // 拠点詳細を表示するUI
    [SerializeField]
    private UIButton closeButton; // 閉じるボタン
    public UIButton CloseButton
    {
        get { return closeButton; }
    }
    # endregion

    public void Prepare()
    {
        // 拠点一覧
        for (var i = 1; i <= GuildBattle.AREA_MAX; i++)
        {
            // Area numbers start at 1, so item 0 shows area 1. `areaItems` needs at least
            // `AREA_MAX` entries.
            GuildBattleAreaInfoItem item = areaItems[i - 1];
            GuildBattleDetailArtData artData = SingletonMonoBehaviour<GuildBattle>.Instance.GetArtDetail(GuildBattle.ToAreaType(i));
            item.Prepare(artData);
            item.UpdateViewOnce();
        }
    }
}
