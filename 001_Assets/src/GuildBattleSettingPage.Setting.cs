using System;
using System.Linq;
using Promises;
using UnityEngine;

/// <summary>
/// ギルドバトル設定ページ: 画面の部品の用意と設定の保存
/// 参加するフェーズは SettingPanel/TimeSetting/Popup_1, Popup_2 (UIPopupList と Label)、
/// 曜日は SettingPanel/WeekDay/Sunday〜Saturday のボタン
/// </summary>
public partial class GuildBattleSettingPage
{
    /// <summary>
    /// 取得した設定を画面に出して表示する
    /// </summary>
    void PrepareSetting()
    {
        for (int i = 0; i < MAX_ENTRY_COUNT; i++)
        {
            var popupTransform = PanelTransform.Find(string.Format("TimeSetting/Popup_{0}", i + 1));
            popupList[i] = popupTransform.GetComponent<UIPopupList>();
            timeSetLabel[i] = popupTransform.Find("Label").GetComponent<UILabel>();
            popupList[i].enabled = editable;
        }

        foreach (DayOfWeek day in Enum.GetValues(typeof(DayOfWeek)))
        {
            dayButtons[(int)day] = PanelTransform.Find("WeekDay/" + day).GetComponent<UIButton>();
        }

        if (!IsPrepared)
        {
            PreparePart();
            if (editable)
            {
                foreach (var popup in popupList)
                {
                    EventDelegate.Add(popup.onChange, OnTimeSettingChange);
                }
            }
            foreach (DayOfWeek day in Enum.GetValues(typeof(DayOfWeek)))
            {
                PrepareDayButton(dayButtons[(int)day], day);
            }
        }

        PrepareTimeSettingDisplay();
        foreach (DayOfWeek day in Enum.GetValues(typeof(DayOfWeek)))
        {
            ChangeDayButtonColor(day);
        }

        Prepared();
        SlideInAll();
    }

    /// <summary>
    /// 編集した設定をサーバーに保存する
    /// </summary>
    Promise SaveSetting()
    {
        var deferred = new Deferred();

        var request = new API.SaveGuildBattleSettingsRequest();
        request.Phases = updateTimeSettings.Select(s => (object)(int)s).ToList();
        request.WeekDays = weekDaySettings.Select(d => (object)d).ToList();

        API.Requester.StartWith(request)
            .Done(res =>
        {
            UpdateSetting((API.SaveGuildBattleSettingsResponse)res);
            deferred.Resolve();
        }).Fail(e =>
        {
            deferred.Reject();
        });
        return deferred;
    }
}
