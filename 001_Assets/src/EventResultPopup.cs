/*
 * Shows the player's final event placement once per event. A page checks IsShow, then runs
 * WaitForPopupClose as a coroutine, which builds the popup, opens it with the context and destroys
 * it after its first close. Pressing the popup writes a per-event flag to the saved event data.
 * IsShow refuses once that flag exists.
 */
using System;
using System.Collections;
using UniRx;
using UnityEngine;

public class EventResultPopup : PopupComponent
{
	[SerializeField]
	private UILabel rankLabel;

	[SerializeField]
	private UILabel pointLabel;

	[SerializeField]
	private UI2DSprite tierNameSprite;

	private EventContext context;

	public static IEnumerator WaitForPopupClose(EventContext context)
	{
		EventResultPopup popup = PreparePopupPrefab<EventResultPopup>("Event/Prefabs", "EventResultPopup", null);
		popup.Open(context);
		// Take(1) ends the wait on the first close, so the popup is destroyed once.
		yield return popup.OnCloseAsObservable().Take(1).ToYieldInstruction();
		UnityEngine.Object.Destroy(popup.gameObject);
	}

	public void Open(EventContext context)
	{
		this.context = context;
		Open();
	}

	public void OnPress()
	{
		// Saving before closing makes the flag persist, so later IsShow calls for this event
		// return false.
		PrefsUtil.Instance.EventData.Set(GetPrefsKey(context.EventId), true);
		PrefsUtil.Instance.EventData.Save();
		Close();
	}

	protected override void PrepareOnce()
	{
		// Players ranked by percentile get the top-percent text; others get their numeric rank.
		if (context.UserData.IsPercentile)
		{
			rankLabel.text = string.Format("上位{0}％入賞", context.UserData.Percentile);
		}
		else
		{
			rankLabel.text = string.Format("{0}位入賞", context.UserData.Ranking);
		}
		pointLabel.text = context.UserData.PointText;
		PrepareTierName();
	}

	private void PrepareTierName()
	{
		if (!(tierNameSprite == null))
		{
			if (string.IsNullOrEmpty(context.UserData.TierName))
			{
				tierNameSprite.gameObject.SetActive(false);
				return;
			}
			tierNameSprite.gameObject.SetActive(true);
			LazyLoadUtility.LazyLoad(tierNameSprite, context.UserData.TierSpritePath);
		}
	}

	public static bool IsShow(EventContext context)
	{
		if (!context.HasRankingResult)
		{
			return false;
		}
		if (!context.InResult)
		{
			return false;
		}
		if (context.UserData.Point <= 0)
		{
			return false;
		}
		if (context.UserData.Ranking == 0 || context.UserData.Percentile > 100f)
		{
			return false;
		}
		string key = GetPrefsKey(context.EventId);
		// For event id 7 the key is event_result_7, so the popup shows at most once per event
		// while the saved data keeps that key.
		if (PrefsUtil.Instance.EventData.ContainsKey(key))
		{
			return false;
		}
		return true;
	}

	private static string GetPrefsKey(int eventId)
	{
		return string.Format("event_result_{0}", eventId);
	}
}
