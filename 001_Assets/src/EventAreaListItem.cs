/*
 * Renders one event area as a list row with its name, banner sprite and status badges, and enables
 * the button only when the area's cleared-area requirement is met. Prepare builds the row and
 * creates a fresh disposable group. Teardown, which OnDestroy also runs, disposes that group and
 * nulls it, so repeated calls do nothing. The owner wires the click action separately through
 * SetOnClick.
 */
using System;
using UniRx;
using UnityEngine;

public class EventAreaListItem : MonoBehaviour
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

	public void Prepare(EventContext context, Area area, Area firstArea)
	{
		eventResources = new CompositeDisposable();
		nameLabel.text = $"{area.Master.NamePrefix}{area.Master.Name}";
		// A locked area hides every badge and disables its button.
		if (CheckPlayCondition(area))
		{
			// The clear badge shows only for areas that are cleared but not yet complete, so the
			// clear and complete badges never show together.
			clearStatusObject.SetActive(!area.IsComplete && area.IsClear);
			newStatusObject.SetActive(area.IsUntouch);
			completeStatusObject.SetActive(area.IsComplete);
			campaignObject.SetActive(value: false);
			button.isEnabled = true;
		}
		else
		{
			clearStatusObject.SetActive(value: false);
			newStatusObject.SetActive(value: false);
			completeStatusObject.SetActive(value: false);
			campaignObject.SetActive(value: false);
			button.isEnabled = false;
		}
		Sprite sprite = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite($"Sprites/Quest/Banner/ChapterArea{area.ChapterId}", area.Id.ToString());
		backgroundSprite.sprite2D = sprite;
	}

	public void Teardown()
	{
		if (eventResources != null)
		{
			eventResources.Dispose();
			eventResources = null;
		}
	}

	public void SetOnClick(Action action)
	{
		UIButtonExtensions.SetOnClick(button, action);
		button.GetComponent<SoundEffectComponent>().AddMissingEvent();
	}

	/// <summary>
	/// An area is playable when it has no condition or no cleared-area requirement. Otherwise the
	/// required area must exist in the user's AreaMap and be cleared.
	/// </summary>
	private bool CheckPlayCondition(Area area)
	{
		PlayAreaCondition playAreaCondition = area.PlayAreaCondition;
		if (playAreaCondition != null && playAreaCondition.HasClearedArea)
		{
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
