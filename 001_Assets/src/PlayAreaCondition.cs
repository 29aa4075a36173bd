/*
 * Holds a play area's unlock requirements taken from its API response: a begin time, a required
 * cleared area, optional series and weekday lists, and the item that unlocks the area. The
 * constructor copies these values once and converts each requirement list that is present to int;
 * lists missing from the response stay null. EnableByDayOfWeek checks a date against the weekday
 * list.
 */
using System;
using System.Collections.Generic;

public class PlayAreaCondition
{
	#region Static Methods

	#endregion

	#region Constructors

	public PlayAreaCondition(API.PlayAreaConditionResponse response)
	{
		this.Response = response;
		this.BeginAt = response.Requirements.BeginAt;
		this.ClearedArea = response.Requirements.ClearedArea;

		this.UnlockItemId = response.UnlockItem.ItemId;
		this.UnlockItemCount = response.UnlockItem.Count;
		this.UnlockItemName = response.UnlockItem.Name;
		if (response.Requirements.CrossOverSeriesIds != null)
		{
			// Casts each series id to int.
			this.CrossOverSeriesIds = response.Requirements.CrossOverSeriesIds.ConvertAll(id => (int)id);
		}
		if (response.Requirements.DayOfWeek != null)
		{
			this.DayOfWeek = response.Requirements.DayOfWeek.ConvertAll(
				dayOfWeek => (int)dayOfWeek);
		}
		if (response.Requirements.SubstorySeriesIds != null)
		{
			this.SubstorySeriesIds = response.Requirements.SubstorySeriesIds.ConvertAll(id => (int)id);
		}
	}

	#endregion

	#region Public Properties

	public int BeginAt { get; private set; }
	public int ClearedArea { get; private set; }
	public List<int> CrossOverSeriesIds { get; private set; }
	public List<int> DayOfWeek { get; private set; }
	public List<int> SubstorySeriesIds { get; private set; }
	public int UnlockItemId { get; private set; }
	public int UnlockItemCount { get; private set; }
	public string UnlockItemName { get; private set; }

	public API.PlayAreaConditionResponse Response { get; private set; }
	public string Description { get { return this.Response.Description; } }
	/// <summary>
	/// UnlockItemId 7 gives "Key7".
	/// </summary>
	public string KeySpritePath { get { return string.Format ("Key{0}", UnlockItemId); } }

	#endregion

	#region Public Methods

	public override string ToString ()
	{
		return StringExtensions.ToStringProperties<PlayAreaCondition> (this);
	}

	#endregion

	#region Public Properties

	/// <summary>
	/// Zero or less means there is no cleared-area requirement.
	/// </summary>
	public bool HasClearedArea { get { return this.ClearedArea > 0; } }

	#endregion

	#region Public Methods

	public bool EnableByDayOfWeek(DateTime current)
	{
		// A missing weekday list disables the area on every day.
		if (this.DayOfWeek == null) return false; // false, if not definition DayOfWeek.

		// DateTime.DayOfWeek numbers Sunday 0 through Saturday 6, so a list [0, 6] enables the
		// area only on weekends.
		return this.DayOfWeek.Contains((int)current.DayOfWeek);
	}

	#endregion

}
