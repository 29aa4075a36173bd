/*
 * Fills a result label with the number of first-met players and the total stone count summed over
 * all first-meeting bonus entries; Reset wires the label to the child named "Text".
 */
using System;
using System.Linq;
using API;
using UnityEngine;

public class MultiFirstMeetingBonusItem : MonoBehaviour
{
    private static string MESSAGE_FORMAT = "初めて出会ったプレイヤーが{0}人いたので、\nルナストーンを{1}個プレゼント！";

    [SerializeField] private UILabel messageLabel;

    public void Prepare(MultiResultResponse response)
    {
        var meetCount = response.FirstMeetingCount;
        var bonuses = response.FirstMeetingBonuses;
        // The counts of all bonus entries are added together, so an empty bonus list gives 0.
        var stoneCount = bonuses.Select(item => item.Count).Sum();
        
        this.messageLabel.text = String.Format(MESSAGE_FORMAT, meetCount, stoneCount);
    }

    void Reset()
    {
        this.messageLabel = this.transform.FindComponent<UILabel>("Text");
    }
}
