/*
 * Wraps an event's optional list of time terms. Without terms the event is not cyclic and is
 * always enabled. With terms it is enabled only while server time falls inside one of them.
 */
using System;
using System.Collections.Generic;

public class EventCycle
{
	public class Term
	{
		public DateTime BeginAt
		{
			get;
			private set;
		}

		public DateTime EndAt
		{
			get;
			private set;
		}

		/// <summary>
		/// Both bounds are inclusive.
		/// </summary>
		public bool Enable => BeginAt <= TimeTools.NowServerTime && TimeTools.NowServerTime <= EndAt;

		public Term(API.EventCycleTermResponse response)
		{
			BeginAt = TimeTools.TimeAt(response.BeginAt);
			EndAt = TimeTools.TimeAt(response.EndAt);
		}
	}

	public List<Term> Terms
	{
		get;
		private set;
	}

	public bool IsCycleEvent => Terms != null;

	public bool Enable
	{
		get
		{
			if (IsCycleEvent)
			{
				return CurrentTerm != null;
			}
			return true;
		}
	}

	public Term CurrentTerm
	{
		get
		{
			if (!IsCycleEvent)
			{
				return null;
			}
			// Returns the first enabled term in list order. An empty list gives null, which makes
			// Enable false.
			return Terms.Find((Term term) => term.Enable);
		}
	}

	public EventCycle(API.EventResponse response)
	{
		if (response.CycleTerms != null)
		{
			Terms = new List<Term>();
			foreach (API.EventCycleTermResponse cycleTerm in response.CycleTerms)
			{
				Terms.Add(new Term(cycleTerm));
			}
		}
	}
}
