/*
 * Holds a tip's id, category, title and message, filled from a TipResponse either at construction
 * or later through FromResponse.
 */
using UnityEngine;
using API;

public class Tip {

    public enum TipCategory {
        General = 1
    }

    public Tip(TipResponse response) : this()
    {
        FromResponse(response);
    }

    public Tip() { }

    public int          Id       { get; private set; }
    public TipCategory  Category { get; private set; }
    public string       Title    { get; private set; }
    public string       Message  { get; private set; }    

    public void FromResponse(TipResponse response) {
        Id       = response.Id;
        // The integer is cast without a check, so a value with no named member is still stored.
        Category = (TipCategory)response.Category;
        Title    = response.Title;
        Message  = response.Message;
    }
}
