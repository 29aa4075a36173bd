/*
 * Drives the global Unity time scale and screen sleep timeout for a battle from a set of
 * overlapping requests, each stored in SettingMap under a Priority. Every public mutator edits the
 * map and then calls Apply. Apply takes the entry with the highest Priority value, or
 * Setting.Normal when the map is empty, writes Time.timeScale and Screen.sleepTimeout from it, and
 * notifies OnChangeSetting subscribers. Multiplayer battles pin the sleep timeout to never sleep.
 * Dispose restores a time scale of 1 and the system sleep setting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

public class BattleTimer : System.IDisposable
{
    /// <summary>
    /// Fires after every Apply, including the one in the constructor, which runs before any
    /// subscriber can attach.
    /// </summary>
    private Subject<BattleTimer> onChangeSetting = new Subject<BattleTimer>();

    public BattleTimer(Battle battle)
    {
        CurrentBattle = battle;
        SettingMap = new Dictionary<Priority, Setting>();
        // Fixed for the timer's lifetime; when true, GetCurrentSleepTimeout ignores each Setting's
        // sleep mode.
        IsNeverSleep = battle.IsMulti;
        // Applies the empty map, which resolves to Setting.Normal and a time scale of 1.
        Apply();
    }

    public IObservable<BattleTimer> OnChangeSetting
    {
        get { return onChangeSetting; }
    }

    public Dictionary<Priority, Setting> SettingMap { get; private set; }

    public bool IsNeverSleep { get; private set; }

    public Setting CurrentSetting
    {
        get
        {
            // The winning setting has the largest Priority value. With Auto (2) and HighSpeed (1)
            // present, Auto wins and time runs at 2; adding Pause (4) then gives 0 until Resume
            // removes it.
            if (SettingMap.Count > 0) {
                Priority top = SettingMap.Keys.Max();
                return SettingMap[top];
            }

            return Setting.Normal;
        }
    }

    public bool IsAuto
    {
        // True whenever an Auto entry exists, even while a higher priority such as Pause or Cutin
        // is the one in effect.
        get { return SettingMap.ContainsKey(Priority.Auto); }
    }

    public bool IsHighSpeed
    {
        get { return SettingMap.ContainsKey(Priority.HighSpeed); }
    }

    private Battle CurrentBattle { get; set; }

    public void ToggleHighSpeed()
    {
        ToggleSetting(Priority.HighSpeed, Setting.HighSpeed);
        Apply();
    }

    public void ToggleAuto()
    {
        ToggleSetting(Priority.Auto, Setting.Auto);
        Apply();
    }

    public void SetAutoOff()
    {
        RemoveTimeScale(Priority.Auto);
        Apply();
    }

    public void SetHighSpeed(bool isEnable)
    {
        if (isEnable) {
            SetTimeScale(Priority.HighSpeed, Setting.HighSpeed);
        } else {
            RemoveTimeScale(Priority.HighSpeed);
        }

        Apply();
    }

    public void ApplyUserConfigration()
    {
        // Only adds entries; a flag that is off leaves any existing HighSpeed or Auto entry in
        // place.
        if (SingletonMonoBehaviour<UserService>.Instance.Player.Configuration.AutoSpeedUp) {
            SetTimeScale(Priority.HighSpeed, Setting.HighSpeed);
        }

        if (SingletonMonoBehaviour<UserService>.Instance.Player.Configuration.AutoBattle) {
            SetTimeScale(Priority.Auto, Setting.Auto);
        }

        Apply();
    }

    public void CutinPause()
    {
        SetTimeScale(Priority.Cutin, Setting.Cutin);
        Apply();
    }

    public void CutinResume()
    {
        RemoveTimeScale(Priority.Cutin);
        Apply();
    }

    public void Pause()
    {
        SetTimeScale(Priority.Pause, Setting.Pause);
        Apply();
    }

    public void Resume()
    {
        RemoveTimeScale(Priority.Pause);
        Apply();
    }

    /// <summary>
    /// Writes Time.timeScale directly without touching SettingMap, so the next Apply overwrites it.
    /// </summary>
    public void SetTimeScale(float timeScale)
    {
        Time.timeScale = timeScale;
    }

    public void Dispose()
    {
        Time.timeScale = 1f;
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
    }

    private void ToggleSetting(Priority priority, Setting setting)
    {
        if (SettingMap.ContainsKey(priority)) {
            SettingMap.Remove(priority);
        } else {
            SettingMap.Add(priority, setting);
        }
    }

    /// <summary>
    /// Inserts or replaces, so repeated Pause calls keep a single entry and one Resume clears it.
    /// </summary>
    private void SetTimeScale(Priority priority, Setting setting)
    {
        if (SettingMap.ContainsKey(priority)) {
            SettingMap[priority] = setting;
        } else {
            SettingMap.Add(priority, setting);
        }
    }

    private void RemoveTimeScale(Priority priority)
    {
        // Removing an absent priority does nothing, so a Resume without a Pause just reapplies the
        // current setting.
        if (SettingMap.ContainsKey(priority)) {
            SettingMap.Remove(priority);
        }
    }

    private void Apply()
    {
        // The time scale and sleep timeout are both written before subscribers are notified, so
        // handlers see the new values.
        Setting setting = CurrentSetting;
        ApplyTimeScale(setting);
        SetSleepTimeout(setting);
        onChangeSetting.OnNext(this);
    }

    private void SetSleepTimeout(Setting setting)
    {
        int timeout = GetCurrentSleepTimeout(setting);
        if (Screen.sleepTimeout != timeout) {
            Screen.sleepTimeout = timeout;
        }
    }

    private int GetCurrentSleepTimeout(Setting setting)
    {
        if (IsNeverSleep) {
            return SleepTimeout.NeverSleep;
        }

        // Starts from the current screen value, so Sleep.Current, used by Cutin, keeps whatever
        // timeout was already in force.
        int timeout = Screen.sleepTimeout;
        switch (setting.sleep) {
            case Sleep.SystemSetting:
                timeout = SleepTimeout.SystemSetting;
                break;
            case Sleep.NeverSleep:
                timeout = SleepTimeout.NeverSleep;
                break;
            case Sleep.Current:
                timeout = Screen.sleepTimeout;
                break;
        }

        return timeout;
    }

    private void ApplyTimeScale(Setting setting)
    {
        float timeScale = setting.timeScale;
        // Compares by reference with the shared Setting.HighSpeed instance; in single-player the
        // player's configured battle time scale replaces the fixed 1.5.
        if (!CurrentBattle.IsMulti && CurrentSetting == Setting.HighSpeed) {
            timeScale = SingletonMonoBehaviour<UserService>.Instance.Player.Configuration.CurrentBattleTimeScale();
        }

        SetTimeScale(timeScale);
    }

    public class Setting
    {
        public bool isAuto;
        public float timeScale;
        public Sleep sleep;

        public Setting(bool isAuto, float timeScale, Sleep sleep)
        {
            this.isAuto = isAuto;
            this.timeScale = timeScale;
            this.sleep = sleep;
        }

        /// <summary>
        /// Shared instances; ApplyTimeScale detects high speed by reference to HighSpeed, so an
        /// equal-valued copy would not match.
        /// </summary>
        public static Setting Normal = new Setting(false, 1f, Sleep.SystemSetting);
        public static Setting HighSpeed = new Setting(false, 1.5f, Sleep.SystemSetting);
        public static Setting Auto = new Setting(true, 2f, Sleep.NeverSleep);
        public static Setting Cutin = new Setting(false, 0f, Sleep.Current);
        public static Setting Pause = new Setting(false, 0f, Sleep.SystemSetting);
    }

    public enum Priority
    {
        HighSpeed = 1,
        Auto = 2,
        Cutin = 3,
        Pause = 4,
        Count = 4,
    }

    public enum Sleep
    {
        Current = 0,
        SystemSetting = 1,
        NeverSleep = 2,
    }
}
