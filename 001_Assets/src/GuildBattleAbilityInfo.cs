/*
 * Shows the detail panel for guild abilities that are still running. `UpdateView` hides every
 * item, filters out abilities that are out of time, and gives item i the i-th remaining ability.
 * `UpdateTime` refreshes each visible item's remaining time. It rebuilds the whole view only when
 * the active count reported by `Fetch` differs from the count seen last time.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// ギルドバトルにおける進行中のギルド必殺技詳細を表示するコンポーネント
public class GuildBattleAbilityInfo : MonoBehaviour
{
    [SerializeField]
    private List<GuildBattleAbilityInfoItem> abilityItems; // アビリティ詳細を表示するUI群
    [SerializeField]
    private UIButton closeButton; // 閉じるボタン
    public UIButton CloseButton
    {
        get { return closeButton; }
    }

    // 初期化済みフラグ
    public bool IsPrepared { get; private set; }

    // 前回表示時のギルド必殺技の数
    private int prevActiveCount;

    // 初期化
    public void Prepare()
    {
        UpdateView();
        IsPrepared = true;
        // The count is read after the first `UpdateView`, so the next `UpdateTime` rebuilds only
        // if the count changes after preparation.
        prevActiveCount = SingletonMonoBehaviour<GuildBattle>.Instance.Fetch.GetActiveAbilityCount();
    }

    public void UpdateView()
    {
        List<GuildBattleGuildAbilityData> abilityDataList = SingletonMonoBehaviour<GuildBattle>.Instance.Fetch.GuildAbilities
            .Where(x => x.IsOutOfTime == false)
            .ToList();

        // すべて非表示にする
        SetInactiveAll();

        // アビリティ一覧
        for (int i = 0; i < abilityDataList.Count; i++)
        {
            // Item i shows the i-th running ability. Items past the end of the list stay hidden
            // from `SetInactiveAll`.
            GuildBattleAbilityInfoItem abilityItem = abilityItems[i];
            GuildBattleGuildAbilityData abilityData = abilityDataList[i];
            if (abilityData.IsOutOfTime)
            {
                continue;
            }

            GuildBattleAbilityMasterData abilityMaster = SingletonMonoBehaviour<GuildBattle>.Instance.AbilityMaster.GetMaster(abilityData.Id);
            abilityItem.Prepare(abilityData, abilityMaster);
            abilityItem.UpdateViewOnce();
            abilityItem.SetActive(true);
        }
    }

    // 残り時間の一分ごとの更新
    public void UpdateTime()
    {

        for (int i = 0; i < abilityItems.Count; i++)
        {
            // Hidden items return early inside their own `UpdateTime`, so only visible rows change
            // text.
            abilityItems[i].UpdateTime();
        }

        int newActiveCount = SingletonMonoBehaviour<GuildBattle>.Instance.Fetch.GetActiveAbilityCount();
        // For example, if the previous count is 2 and one ability expires, the count becomes 1.
        // The panel is rebuilt and 1 is stored for the next comparison.
        if (newActiveCount != prevActiveCount)
        {
            UpdateView();
            prevActiveCount = newActiveCount;
        }

    }

    /// <summary>
    /// すべてのUIをNotActiveにする
    /// </summary>
    private void SetInactiveAll()
    {
        for (int i = 0; i < abilityItems.Count; i++)
        {
            abilityItems[i].SetActive(false);
        }
    }
}
