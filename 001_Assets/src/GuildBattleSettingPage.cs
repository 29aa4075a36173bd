/*
 * Shows and edits a guild's battle schedule: up to two time phases picked in popup lists, plus a
 * toggle for each weekday. FetchSetting loads the saved settings and stores each as a working list
 * and an untouched original; the popup and day handlers change only the working lists. Before
 * teardown, OnReadyTeardownAsObservable uses edited to compare the two and, for a guild master
 * with changes, saves first.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using UniRx;
using Promises;
using UnityEngine;

public partial class GuildBattleSettingPage : Page
{
    /// <summary>
    /// Number of phase slots; it sizes the label and popup arrays and bounds the slot loop in
    /// PrepareTimeSettingDisplay.
    /// </summary>
    public static readonly int MAX_ENTRY_COUNT = 2;

    /// <summary>
    /// The numeric values set the sort order used by updateTimeSettings: Entry12 (1), Entry18 (2),
    /// Entry21 (3). NoEntry (0) marks an empty slot.
    /// </summary>
    public enum TimeOptions
    {
        Entry12 = 1,
        Entry18 = 2,
        Entry21 = 3,
        NoEntry = 0,
    }

    /// <summary>
    /// Display text for each option. OnTimeSettingChange finds the option by matching this text, so
    /// each text must be unique.
    /// </summary>
    private Dictionary<TimeOptions, string> TimeOptionMap = new Dictionary<TimeOptions, string>();    

    private bool edited
    {
        get
        {
            // Compares the sorted working phases, with NoEntry removed, to the originals, then
            // each weekday flag by position. Both weekday lists come from the same response in
            // UpdateSetting, so they have equal length. E.g. working [Entry21, NoEntry] filters to
            // [Entry21], which matches originals [Entry21].
            List<TimeOptions> filteredTimeSetting = updateTimeSettings;

            if (filteredTimeSetting.Count != originalTimeSettings.Count)
            {
                return true;
            }
            
            for (int i = 0; i < filteredTimeSetting.Count; i++)
            {
                if (filteredTimeSetting[i] != originalTimeSettings[i])
                {
                    return true;
                }
            }

            for (int i = 0; i < weekDaySettings.Count; i++)
            {
                if (weekDaySettings[i] != originalWeekDaySettings[i])
                {
                    return true;
                }
            }
            
            return false;
        }
    }
    
    private bool editable
    {
        get
        {
            // Only the guild master may change the schedule; this also decides whether changes are
            // saved on teardown.
            return SingletonMonoBehaviour<UserService>.Instance.PlayerAsGuildMember.IsMaster;
        }
    }

    private Transform panelTransform;
    public Transform PanelTransform
    {
        get
        {
            if (panelTransform == null)
            {
                panelTransform = transform.Find("SettingPanel");
            }
            return panelTransform;
        }
    }

    private CompositeDisposable eventResources;

    private List<TimeOptions> timeSettings = new List<TimeOptions>();
    private List<TimeOptions> originalTimeSettings = new List<TimeOptions>();
    private List<bool> weekDaySettings = new List<bool>();
    private List<bool> originalWeekDaySettings = new List<bool>();

    private UIPopupList[] popupList;
    private UIButton[] dayButtons;
    private UILabel[] timeSetLabel;

    /// <summary>
    /// Drops NoEntry and sorts by enum value, so [Entry21, Entry12, NoEntry] becomes [Entry12,
    /// Entry21] whichever popup held which phase.
    /// </summary>
    private List<TimeOptions> updateTimeSettings  { get { return timeSettings.Where(s => s != TimeOptions.NoEntry).ToList().OrderBy(s => s).ToList(); } }

    public override void Prepare()
    {
        // Disposes the subscriptions from an earlier Prepare so repeated preparation doesn't stack
        // them.
        if (eventResources != null)
        {
            eventResources.Dispose();
        }

        eventResources = new CompositeDisposable();

        UseGuildHeader(false, SingletonMonoBehaviour<UserService>.Instance.Guild);
        UseBackground("Mypage/GuildCategoryBG_1");
        UseGuildSubHeader("ギルドバトル設定");

        PrepareCache();

        FetchSetting().Done(() => {
            PrepareSetting();
        });

        IndividualTutorialData.CheckPrefsAndShowStill(IndividualTutorialData.HashKey.RealmTutorial7, TutorialMessageId.RealmTutorial7);
    }

    void PrepareCache()
    {
        TimeOptionMap[TimeOptions.Entry12] = "フェーズ1 12:00〜12:30";
        TimeOptionMap[TimeOptions.Entry18] = "フェーズ2 18:00〜18:30";
        TimeOptionMap[TimeOptions.Entry21] = "フェーズ3 21:00〜21:30";
        TimeOptionMap[TimeOptions.NoEntry] = "参加しない";

        timeSetLabel = new UILabel[MAX_ENTRY_COUNT];
        popupList = new UIPopupList[MAX_ENTRY_COUNT];
        // One slot per DayOfWeek value, indexed by its integer value (Sunday is 0).
        dayButtons = new UIButton[Enum.GetValues(typeof(DayOfWeek)).Length];
    }

    void PrepareDayButton(UIButton button, DayOfWeek day)
    {
        // For non-masters the button keeps its default color on hover and press, loses its press
        // offset animation, and gets no click handler.
        if (!editable)
        {
            button.hover = button.defaultColor;
            button.pressed = button.defaultColor;
            UIButtonOffset offset = button.GetComponent<UIButtonOffset>();
            offset.duration = 0;
            offset.pressed = new Vector3();
            return;
        }

        EventDelegate.Add(button.onClick, () => { OnDayPressed(day); });
    }

    void OnDestroy()
    {
        if (eventResources != null)
        {
            eventResources.Dispose();
        }
    }

    public void OnTimeSettingChange()
    {
        // The slot number is the part of the popup's object name after the first underscore. E.g.
        // a name ending in "_2" gives index 2, which maps to timeSettings[1].
        string popupSpriteName = UIPopupList.current.gameObject.name.Split(new char[] {'_'})[1];

        int index = int.Parse(popupSpriteName);

        string time = UIPopupList.current.value.ToString();
        foreach (TimeOptions timeOption in Enum.GetValues(typeof(TimeOptions)))
        {
            if (!time.Equals(TimeOptionMap[timeOption])) continue;

            // When the list is shorter than the slot number, the option is appended instead; with
            // one entry and index 2 it becomes the second entry.
            if (timeSettings.Count < index)
            {
                timeSettings.Add(timeOption);
            }
            else
            {
                timeSettings[index - 1] = timeOption;
            }
            break;
        }

        PrepareTimeSettingDisplay();
    }

    void OnDayPressed(DayOfWeek daySelected)
    {
        SoundEffect.PlaySE(SingletonMonoBehaviour<AudioService>.Instance, SoundEffect.Key.EnterLarge);
        // Toggles the day at its DayOfWeek integer; weekDaySettings must already hold an entry for
        // that day.
        weekDaySettings[(int)daySelected] = !weekDaySettings[(int)daySelected];
        ChangeDayButtonColor(daySelected);
    }

    void PrepareTimeSettingDisplay()
    {
        for (int i = 0; i < MAX_ENTRY_COUNT; i++)
        {
            TimeOptions selected = TimeOptions.NoEntry;
            // With two slots, the other slot is 1 for slot 0 and 0 for slot 1.
            int anotherIndex = 0;
            if (i == 0)
            {
                anotherIndex = 1;
            }
            TimeOptions timeOptions = TimeOptions.NoEntry;

            if (timeSettings.Count > i)
            {
                selected = timeSettings[i];
            }
            if (timeSettings.Count > anotherIndex)
            {
                timeOptions = timeSettings[anotherIndex];
            }

            popupList[i].Clear ();
            timeSetLabel[i].text = TimeOptionMap[selected];
            // The current choice is added first. The loop then adds every option except the
            // current one and the other slot's choice; NoEntry stays available to both slots. E.g.
            // slot 0 on Entry12 and slot 1 on Entry18 give slot 0 the items Entry12, then Entry21
            // and NoEntry.
            popupList[i].AddItem(TimeOptionMap[selected].ToString());

            foreach (KeyValuePair<TimeOptions, string> timeOptionPair in TimeOptionMap)
            {
                if (((timeOptions == timeOptionPair.Key && timeOptionPair.Key != TimeOptions.NoEntry)) || selected == timeOptionPair.Key)
                {
                    continue;
                }
                popupList[i].AddItem(timeOptionPair.Value.ToString());
            }
        }
    }
    
    void ChangeDayButtonColor(DayOfWeek daySelected)
    {
        Color color = weekDaySettings[(int)daySelected] ? Color.white : Color.gray;
        dayButtons[(int)daySelected].defaultColor = color;
    }

    void PrepareSetting(API.GuildBattleSettingsResponse response)
    {
        UpdateSetting(response.Phases, response.WeekDays);
    }

    void UpdateSetting(API.SaveGuildBattleSettingsResponse response)
    {
        UpdateSetting(response.Phases, response.WeekDays);
    }

    void UpdateSetting(List<object> phases, List<object> weekDays)
    {
        // The working phase list is the converted response and the original is a copy. For
        // weekdays the original is the converted list and the working list is a copy. Either way,
        // later edits leave the originals alone.
        List<TimeOptions> timeOptions = phases.Cast<TimeOptions>().ToList();
        timeSettings = timeOptions;
        originalTimeSettings = new List<TimeOptions>(timeOptions);
        List<bool> weekDayOptions = weekDays.Cast<bool>().ToList();
        originalWeekDaySettings = weekDayOptions;
        weekDaySettings = new List<bool>(weekDayOptions);
    }

    Deferred FetchSetting()
    {
        // The Deferred resolves only after the response has been stored, and it rejects on a
        // request failure without passing the error on.
        Deferred deferred = new Deferred();
        API.Requester.StartWith(new API.GuildBattleSettingsRequest())
            .Done(res =>
        {
            var response = (API.GuildBattleSettingsResponse)res;
            PrepareSetting(response);
            deferred.Resolve();
        }).Fail(e =>
        {
            deferred.Reject();
        });
        return deferred;
    }

    void PreparePart()
    {
        GameObject gameObject = transform.gameObject;
        // The shown position is 1000 units along local x and the hidden position is the page's own
        // origin, both converted to world space.
        AddPart(gameObject,
            shownPosition: transform.TransformPoint(new Vector3(1000, 0f, 0f)),
            hiddenPosition: transform.TransformPoint(new Vector3(0f, 0f, 0f)));
    }

    public override void Teardown()
    {
        SlideOutAll().Done(() => Disable() );
    }
    
    public override IObservable<UniRx.Unit> OnReadyTeardownAsObservable()
    {
        return Observable.Create<UniRx.Unit>(observer =>
        {
            // Non-masters and unchanged settings skip saving and signal readiness at once.
            if (!editable || !edited)
            {
                observer.OnNext(UniRx.Unit.Default);
                observer.OnCompleted();
                return null;
            }

            SaveSetting()
                .Done(() =>
                {
                    observer.OnNext(UniRx.Unit.Default);
                    observer.OnCompleted();
                })
                .Fail(() =>
                {
                    // On failure the observer still gets a value before the error, so a subscriber
                    // that handles only OnNext receives one too.
                    observer.OnNext(UniRx.Unit.Default);
                    observer.OnError(new Exception());
                });
            
            return null;
        });
    }
}
