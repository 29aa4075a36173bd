/*
 * Shows or hides a smoke effect over each enemy area. UpdateSmokeEffect asks GuildBattle for each
 * enemy area from 1 to AREA_MAX and turns that area's effect on while it is in battle. Effects are
 * found by list position, so the serialized list order must follow the area type values, starting
 * at 1.
 */
using System.Collections.Generic;
using UnityEngine;

public class GuildBattleSmokeEffect : MonoBehaviour {
    [SerializeField]
    private List<Transform> smokeParentTransformList;

    /// <summary>
    /// 煙エフェクトを更新する
    /// </summary>
    public void UpdateSmokeEffect() {
        for(int area = 1; area <= GuildBattle.AREA_MAX; ++area) {
            GuildBattleAreaData areaData = GuildBattle.Instance.GetEnemyArea(area);
            SetSmokeEffect(areaData.AreaType, areaData.IsInBattle());
        }
    }

    /// <summary>
    /// すべての煙エフェクトを非表示にする
    /// </summary>
    public void HideAllSmokeEffects() {
        SetSmokeEffect(GuildBattle.AreaType.A, false);
        SetSmokeEffect(GuildBattle.AreaType.B, false);
        SetSmokeEffect(GuildBattle.AreaType.C, false);
    }

    /// <summary>
    /// 煙エフェクトの表示/非表示を切り替える
    /// </summary>
    /// <param name="area">表示するエリア</param>
    /// <param name="view">true=表示する|false=表示しない</param>
    private void SetSmokeEffect(int area, bool view) {
        SetSmokeEffect(GuildBattle.ToAreaType(area), view);
    }

    /// <summary>
    /// 煙エフェクトの表示/非表示を切り替える
    /// </summary>
    /// <param name="areaType">表示するエリア</param>
    /// <param name="view">true=表示する|false=表示しない</param>
    private void SetSmokeEffect(GuildBattle.AreaType areaType, bool view) {
        GetSmokeEffect(areaType).gameObject.SetActive(view);
    }

    private Transform GetSmokeEffect(GuildBattle.AreaType areaType) {
        // Area type 1 maps to index 0; a type outside the list's range throws
        // ArgumentOutOfRangeException.
        return smokeParentTransformList[(int)areaType - 1];
    }
}
