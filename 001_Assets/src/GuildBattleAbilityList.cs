/*
 * Shows a fixed set of gauges for the running guild abilities. `Prepare` gives each gauge this
 * list's `UpdateView` as its end callback and turns on the per-frame `Update`. `Update` forwards
 * to each gauge's `UpdateTime`. `UpdateView` sorts the abilities so running ones come first, then
 * gives gauge i the i-th ability.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// 現在進行しているギルド必殺技を表示するリスト
public class GuildBattleAbilityList : GuildBattleMonoBehaviour
{
    [SerializeField]
    private List<GuildBattleAbilityItem> abilityItemList;
    public List<GuildBattleAbilityItem> AbilityItemList
    {
        get { return abilityItemList; }
    }

    // 初期化済みフラグ
    public bool IsPrepared { get; private set; }

    // 初期化
    public void Prepare()
    {
        // 表示から終了するまでだと短すぎる可能性があるため、毎回更新する
        for (var i = 0; i < AbilityItemList.Count; i++)
        {
            // Each time a gauge's ability ends, the whole list is re-sorted, so finished abilities
            // move behind running ones.
            AbilityItemList[i].Prepare(UpdateView);
        }

        IsPrepared = true;
    }

    // 表示を更新する
    public void UpdateView()
    {
        // データを取得
        List<GuildBattleGuildAbilityData> abilityDataList = SingletonMonoBehaviour<GuildBattle>.Instance.Fetch.GuildAbilities;
        // Only gauges with an index below this count are updated. With 5 gauges and 3 abilities,
        // gauges 3 and 4 keep their earlier data and look.
        int beforeCount = abilityDataList.Count;

        // アビリティが終了しているものをListの後ろに持ってくる
        abilityDataList = abilityDataList
            .OrderBy(x => x.IsOutOfTime)
            .ToList();

        // 表示を更新
        for (var i = 0; i < AbilityItemList.Count; i++)
        {
            GuildBattleAbilityItem item = AbilityItemList[i];

            if (i >= beforeCount)
            {
                continue;
            }

            GuildBattleGuildAbilityData data = abilityDataList[i];
            item.UpdateView(data);
        }
    }

    public void Update()
    {
        // No gauge updates happen before `Prepare` has set the end callbacks.
        if (!IsPrepared)
        {
            return;
        }

        // Updateタイミングで表示削除を行う
        UpdateTime();
    }

    // ギルド必殺技丸ゲージのタイム更新
    private void UpdateTime()
    {
        for (int i = 0; i < AbilityItemList.Count; i++)
        {
            AbilityItemList[i].UpdateTime();
        }
    }
}
