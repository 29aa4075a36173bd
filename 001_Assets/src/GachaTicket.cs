/*
 * Gacha ticket item whose gacha, cost, count and time window are read from a parameter dictionary.
 * IsEnable combines IsBegan and IsEnded, each compared against server time. A boundary equal to
 * the Unix epoch in local time counts as unset, so a missing start means already begun and a
 * missing end means never ended.
 */
using System;
using System.Collections.Generic;

public class GachaTicket : Item
{
    public int GachaId { get; private set; }
    public string GachaName { get; private set; }
    public int Cost { get; private set; }
    public int Count { get; private set; }
    public DateTime BeginAt { get; private set; }
    public DateTime EndAt { get; private set; }

    public bool IsEnable
    {
        get { return IsBegan && !IsEnded; }
    }
    
    bool IsBegan
    {
        get
        {
            if (!HasBeginAt) return true;
            if (BeginAt <= TimeTools.NowServerTime) return true;
            return false;
        }
    }
    
    bool IsEnded
    {
        get
        {
            if (!HasEndAt) return false;
            // The end moment itself counts as ended, because only an EndAt strictly after now
            // keeps the ticket open.
            if (EndAt > TimeTools.NowServerTime) return false;
            return true;
        }
    }
    
    public bool HasBeginAt
    {
        get { return DateTime.Compare(BeginAt, TimeTools.UNIX_EPOCH.ToLocalTime()) != 0; }
    }
    
    public bool HasEndAt
    {
        get { return DateTime.Compare(EndAt, TimeTools.UNIX_EPOCH.ToLocalTime()) != 0; }
    }

    public GachaTicket(int id, Dictionary<string, object> parameters) : base(ItemType.GachaTicket, id, 1, string.Empty)
    {
        ItemType = ItemType.GachaTicket;
        // Each key must be present and boxed as exactly this type. A missing key throws
        // KeyNotFoundException, and a value boxed as another type, such as a long, throws
        // InvalidCastException.
        GachaId = (int) parameters["gacha_id"];
        GachaName = (string) parameters["gacha_name"];
        Cost = (int) parameters["cost"];
        Count = (int) parameters["count"];
        BeginAt = TimeTools.TimeAt((int) parameters["begin_at"]);
        EndAt = TimeTools.TimeAt((int) parameters["end_at"]);
    }
}
