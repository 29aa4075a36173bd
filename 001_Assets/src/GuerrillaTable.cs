/*
 * Builds one element per entry of the response's current table and records the update time.
 * HasUnderHolding and FindUnderHoldingElements filter on each element's IsUnderHolding.
 * IsUpdatedToday compares the calendar date of UpdatedAt with the server's current date.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using API;

public class GuerrillaTable {
    public GuerrillaTable(FetchGuerrillaTableResponse response) {
        Elements = new List<GuerrillaTableElement>();
        foreach (var res in response.CurrentTable.Elements) {
            var element = new GuerrillaTableElement(res);
            Elements.Add(element);
        }
        Master = response.CurrentTable;
        UpdatedAt = TimeTools.TimeAt(response.UpdatedAt);
    }

    public List<GuerrillaTableElement> Elements { get; private set; }

    public GuerrillaTableResponse Master { get; private set; }

    public DateTime UpdatedAt { get; private set; }

    public bool HasUnderHolding {
        get { return Elements.Any(element => element.IsUnderHolding); }
    }

    public bool IsUpdatedToday {
        get {
            var updateAtDiff = UpdatedAt; 
            return updateAtDiff.Date == TimeTools.NowServerTime.Date;
        }
    }

    /// <summary>
    /// The Where is lazy, so each enumeration checks the clock again.
    /// </summary>
    public IEnumerable<GuerrillaTableElement> FindUnderHoldingElements() {
        return Elements.Where(element => element.IsUnderHolding);
    }
}
