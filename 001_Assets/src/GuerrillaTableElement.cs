/*
 * StartAt holds an hour of the day, and an element counts as holding for that whole server hour.
 * GetRemainTime writes the remaining minutes as Japanese text.
 */
using System;

using API;

public class GuerrillaTableElement {
    private static readonly int AVAILABLE_MINUTES = 60;

    public GuerrillaTableElement(GuerrillaTableElementResponse response) {
        Master = response;
    }

    public GuerrillaTableElementResponse Master { get; private set; }

    public bool IsUnderHolding {
        get {
            return Master.StartAt == TimeTools.NowServerTime.Hour;
        }
    }

    public string GetRemainTime() {
        DateTime now = TimeTools.NowServerTime;
        DateTime today = now.Date;

        TimeSpan timeRemaining = now - today.AddHours(Master.StartAt);

        // Uses only the minutes part of the elapsed time. With StartAt 14 at 14:25, that part is
        // 25, so the result is 35.
        int minutesRemaining = AVAILABLE_MINUTES - timeRemaining.Minutes;

        return "あと" + minutesRemaining.ToString() + "分";
    }
}
