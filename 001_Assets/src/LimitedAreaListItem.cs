/*
 * Fills one area row in a list: the name with its prefix, the status badges and a fixed background
 * sprite. The button is enabled only when the area's play condition is met. Prepare creates a new
 * disposable group, Teardown disposes it, and OnDestroy calls Teardown.
 */
using System;
using UniRx;
using UnityEngine;

public class LimitedAreaListItem : MonoBehaviour
{
	[SerializeField]
	private UIButton button;

	[SerializeField]
	private UI2DSprite backgroundSprite;

	[SerializeField]
	private GameObject clearStatusObject;

	[SerializeField]
	private GameObject newStatusObject;

	[SerializeField]
	private GameObject completeStatusObject;

	[SerializeField]
	private GameObject campaignObject;

	[SerializeField]
	private UILabel nameLabel;

	[SerializeField]
	private UILabel lockLabel;

	[SerializeField]
	private GameObject lockObject;

	private CompositeDisposable eventResources;

	public void Prepare(Area area, Area firstArea)
	{
		eventResources = new CompositeDisposable();
		nameLabel.text = string.Format("{0}{1}", area.Master.NamePrefix, area.Master.Name);
		if (CheckPlayCondition(area))
		{
			// The clear badge hides once the area is complete, so a completed area shows only the
			// complete badge.
			clearStatusObject.SetActive(!area.IsComplete && area.IsClear);
			newStatusObject.SetActive(area.IsUntouch);
			completeStatusObject.SetActive(area.IsComplete);
			campaignObject.SetActive(false);
			button.isEnabled = true;
		}
		else
		{
			clearStatusObject.SetActive(false);
			newStatusObject.SetActive(false);
			completeStatusObject.SetActive(false);
			campaignObject.SetActive(false);
			button.isEnabled = false;
		}
		Sprite sprite = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite("sprites/quest/stageSelect/difficultylevel", "SubStoryChapterBG");
		backgroundSprite.sprite2D = sprite;
	}

	public void Teardown()
	{
		// The null check and reset let Teardown run more than once, for example once explicitly
		// and again from OnDestroy.
		if (eventResources != null)
		{
			eventResources.Dispose();
			eventResources = null;
		}
	}

	public void SetOnClick(Action action)
	{
		button.SetOnClick(action);
		button.GetComponent<SoundEffectComponent>().AddMissingEvent();
	}

	private bool CheckPlayCondition(Area area)
	{
		PlayAreaCondition playAreaCondition = area.PlayAreaCondition;
		// An area with no condition, or with no cleared-area requirement, is always playable.
		if (playAreaCondition != null && playAreaCondition.HasClearedArea)
		{
			// A required area that is missing from the user's area map counts as not cleared.
			if (!SingletonMonoBehaviour<UserService>.Instance.AreaMap.ContainsKey(playAreaCondition.ClearedArea))
			{
				return false;
			}
			Area area2 = SingletonMonoBehaviour<UserService>.Instance.AreaMap[playAreaCondition.ClearedArea];
			if (!area2.IsClear)
			{
				return false;
			}
		}
		return true;
	}

	private void OnDestroy()
	{
		Teardown();
	}
}
