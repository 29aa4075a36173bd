/*
 * Shows or hides a sword effect over each enemy area. UpdateSwordEffect asks GuildBattle for each
 * enemy area from 1 to AREA_MAX and turns that area's effect on while it is in battle. Effects are
 * found by list position, so the serialized list order must follow the area type values, starting
 * at 1.
 */
using System.Collections.Generic;
using UnityEngine;

public class GuildBattleSwordEffect : MonoBehaviour {
    [SerializeField]
    private List<Transform> swordParentTransformList;

    /// <summary>
    /// 剣エフェクトを更新する
    /// </summary>

    public void UpdateSwordEffect() {
        for(int area = 1; area <= GuildBattle.AREA_MAX; ++area) {
            GuildBattleAreaData areaData = GuildBattle.Instance.GetEnemyArea(area);
            SetSwordEffect(areaData.AreaType, areaData.IsInBattle());
        }
    }

    /// <summary>
    /// すべての剣エフェクトを非表示にする
    /// </summary>
    public void HideAllSwordEffects() {
        SetSwordEffect(GuildBattle.AreaType.A, false);
        SetSwordEffect(GuildBattle.AreaType.B, false);
        SetSwordEffect(GuildBattle.AreaType.C, false);
    }

    /// <summary>
    /// 剣エフェクトの表示/非表示を切り替える
    /// </summary>
    /// <param name="area">表示するエリア</param>
    /// <param name="view">true=表示する|false=表示しない</param>
    private void SetSwordEffect(int area, bool view) {
        SetSwordEffect(GuildBattle.ToAreaType(area), view);
    }

    /// <summary>
    /// 剣エフェクトの表示/非表示を切り替える
    /// </summary>
    /// <param name="areaType">表示するエリア</param>
    /// <param name="view">true=表示する|false=表示しない</param>
    private void SetSwordEffect(GuildBattle.AreaType areaType, bool view) {
        GetSwordEffect(areaType).gameObject.SetActive(view);
    }

    private Transform GetSwordEffect(GuildBattle.AreaType areaType) {
        // Area type 1 maps to index 0; a type outside the list's range throws
        // ArgumentOutOfRangeException.
        return swordParentTransformList[(int)areaType - 1];
    }
}
