/*
 * Shows one sub-story area as a list entry. A playable entry shows its clear, new or complete
 * badge. A locked entry shows the unlock condition text and a disabled button. CheckPlayCondition
 * decides which case applies by looking up the required area in UserService's area map. Each
 * prepare creates a new CompositeDisposable, which Teardown disposes and OnDestroy also reaches.
 */
using System;
using UnityEngine;

public class EventChapterListItem : MonoBehaviour
{
	[SerializeField]
	private UIButton        button;
	[SerializeField]
	private GameObject      clearStatusObject;
	[SerializeField]
	private GameObject      newStatusObject;
	[SerializeField]
	private GameObject      completeStatusObject;
	[SerializeField]
	private GameObject      campaignObject;
	[SerializeField]
	private UILabel         chapterLabel;
	[SerializeField]
	private UILabel         lockLabel;
	[SerializeField]
	private GameObject      lockObject;

	private UniRx.CompositeDisposable eventResources;

	public void PrepareSubStoryAreaItem(Area area)
	{
		this.eventResources = new UniRx.CompositeDisposable();
		this.chapterLabel.text = area.Master.Name;
		if (this.CheckPlayCondition(area))
		{
			// The clear badge is hidden once the area is complete, so a complete area shows only
			// the complete badge.
			this.clearStatusObject.SetActive(!area.IsComplete && area.IsClear);
			this.newStatusObject.SetActive(area.IsUntouch);
			this.completeStatusObject.SetActive(area.IsComplete);
			this.campaignObject.SetActive(false);
			this.lockObject.SetActive(false);
			this.lockLabel.text = string.Empty;
			this.button.isEnabled = true;
		}
		else
		{
			this.clearStatusObject.SetActive(false);
			this.newStatusObject.SetActive(false);
			this.completeStatusObject.SetActive(false);
			this.campaignObject.SetActive(false);
			this.lockObject.SetActive(true);
			this.lockLabel.text = area.PlayAreaCondition.Description;
			this.button.isEnabled = false;
		}
	}

	public void Teardown()
	{
		// Because of the null check and reset, Teardown can run both from an explicit call and
		// again from OnDestroy without disposing twice.
		if (this.eventResources != null)
		{
			this.eventResources.Dispose();
			this.eventResources = null;
		}
	}

	public void SetOnClick(Action action)
	{
		this.button.SetOnClick(action);
		// The button's GameObject must have a SoundEffectComponent, since the result of
		// GetComponent is used without a null check.
		this.button.GetComponent<SoundEffectComponent>().AddMissingEvent();
	}

	private bool CheckPlayCondition(Area area)
	{
		PlayAreaCondition playAreaCondition = area.PlayAreaCondition;
		// An area with no cleared-area requirement is playable. If there is a requirement, the
		// required area must exist in the area map and be cleared; otherwise the item is locked.
		if (playAreaCondition.HasClearedArea)
		{
			if (!SingletonMonoBehaviour<UserService>.Instance.AreaMap.ContainsKey(playAreaCondition.ClearedArea))
			{
				return false;
			}
			Area clearedArea = SingletonMonoBehaviour<UserService>.Instance.AreaMap[playAreaCondition.ClearedArea];
			if (!clearedArea.IsClear)
			{
				return false;
			}
		}
		return true;
	}

	private void OnDestroy()
	{
		this.Teardown();
	}
}
