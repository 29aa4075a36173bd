/*
 * Tracks the last unlocked area, when it was unlocked and for how many minutes the unlock lasts,
 * then checks that window against the server clock. The constructor and UpdateFromAPI set the same
 * three values. IsUnlockEnabled and GetRemainTime both first require the area to still be in the
 * user's area map, then compare elapsed server time with the allowed minutes. FindUnlockQuestItem
 * searches the user's item list separately.
 */
using System;
using System.Linq;
using UnityEngine;

public  class UnlockQuestInformation
{
    public int LastUnlockAreaId { get; private set; }

    public int LastUnlockAvailableMinutes { get; private set;}

    public DateTime LastUnlockedAt { get; private set; }

    public UnlockQuestInformation(int lastUnlockAreaId, DateTime lastUnlockedAt, int lastUnlockAvailableMinutes)
    {
        this.LastUnlockAreaId = lastUnlockAreaId;
        this.LastUnlockedAt = lastUnlockedAt;
        this.LastUnlockAvailableMinutes = lastUnlockAvailableMinutes;
    }

    public void UpdateFromAPI(int lastUnlockAreaId, DateTime lastUnlockedAt, int lastUnlockAvailableMinutes)
    {
        this.LastUnlockAreaId = lastUnlockAreaId;
        this.LastUnlockedAt = lastUnlockedAt;
        this.LastUnlockAvailableMinutes = lastUnlockAvailableMinutes;
    }

    /// <summary>
    /// Returns null when the user's item list has no unlock quest item with this id.
    /// </summary>
    public UnlockQuestItem FindUnlockQuestItem(int id) {
        return SingletonMonoBehaviour<UserService>.Instance.ItemList
            .Where(item => item.ItemType == ItemType.UnlockQuestItem && item.Id == id)
            .Select(item => (UnlockQuestItem)item).FirstOrDefault();
    }

    /// <summary>解放クエストから遷移できるかどうか</summary>
    public bool IsUnlockEnabled
    {
        get
        {
            if (!SingletonMonoBehaviour<UserService>.Instance.AreaMap.ContainsKey(
                LastUnlockAreaId)) return false; // ゴミ掃除されていることがある

            var availableMinutes = LastUnlockAvailableMinutes;
            var elapsedTime = TimeTools.NowServerTime - LastUnlockedAt;

            // The bound is inclusive, so exactly availableMinutes elapsed still counts as enabled.
            // A server time earlier than LastUnlockedAt gives a negative elapsed time, which also
            // passes.
            return elapsedTime <= TimeSpan.FromMinutes(availableMinutes);
        }
    }

    /// <summary>
    /// 挑戦までの残り時間を取得する
    /// </summary>
    public string GetRemainTime()
    {
        if (!SingletonMonoBehaviour<UserService>.Instance.AreaMap.ContainsKey(
                LastUnlockAreaId)) return string.Empty; // ゴミ掃除されていることがある

        var availableMinutes = LastUnlockAvailableMinutes;
        var elapsedTime = TimeTools.NowServerTime - LastUnlockedAt;

        // The cast to int truncates TotalMinutes toward zero; for example, 30 minutes allowed and
        // 12.9 elapsed gives 30 - 12 = 18.
        var remainTime = availableMinutes - (int)elapsedTime.TotalMinutes;

        // Zero still shows a count; for example, 30.5 minutes elapsed out of 30 truncates to 30
        // and gives 0.
        if (remainTime >= 0)
        {
            return "あと{0}分".F(remainTime);
        }
        return "時間切れ";
    }
}
