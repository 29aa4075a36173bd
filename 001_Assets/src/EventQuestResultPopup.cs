/*
 * Shows the event point result after a quest and plays a card for each point bonus listed in the
 * result. WaitForPopupClose runs the whole sequence as a coroutine. It fetches the context's point
 * bonuses, creates the popup, queues and fetches the icon bundles, and then calls Prepare before
 * Open, because the open handler reads the stored response. Closing clears the stored context and
 * response, so another run needs Prepare again. After the close, the coroutine destroys the popup
 * and unloads the load level it registered.
 */
using System;
using Object = UnityEngine.Object;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

public class EventQuestResultPopup : PopupComponent
{
	[SerializeField]
	private Transform popupTransform;

	[SerializeField]
	private UILabel basePointLabel;

	[SerializeField]
	private UILabel feverRateLabel;

	[SerializeField]
	private UILabel rareRateLabel;

	[SerializeField]
	private Transform multiRateTransform;

	[SerializeField]
	private UILabel multiRateLabel;

	[SerializeField]
	private UILabel acquirePointLabel;

	[SerializeField]
	private UILabel totalPointLabel;

	[SerializeField]
	private PrefabAnchor nextBonusIconAnchor;

	[SerializeField]
	private UILabel nextBonusNameLabel;

	[SerializeField]
	private UILabel nextBonusPointLabel;

	[SerializeField]
	private UIButton okButton;

	[SerializeField]
	private GameObject bonusAnimationPrefab;

	private EventContext context;

	private API.EventPointResultResponse response;

	private Transform bonusAnimationTransform;

	public static IEnumerator WaitForPopupClose(EventContext context, API.EventPointResultResponse response)
	{
		yield return context.FetchPointBonuses().ToYieldInstruction();
		EventQuestResultPopup popup = PopupComponent.PreparePopupPrefab<EventQuestResultPopup>("Event/Prefabs", "EventQuestResultPopup");
		// The popup's instance id tags a resource load level, and the same id is passed to
		// UnloadAssets once the popup is destroyed.
		int loadLevel = popup.GetInstanceID();
		SingletonMonoBehaviour<ResourceService>.Instance.AddLoadLevel(loadLevel);
		API.PointBonusResponse nextBonus = context.GetNextPointBonus();
		Item.WillFetchAssetBundle((ItemType)nextBonus.ItemTypeId, nextBonus.ChildMasterId, nextBonus.Params);
		foreach (API.PointBonusResponse item in response.PointBonuses)
		{
			ItemType itemType = (ItemType)item.ItemTypeId;
			Item.WillFetchAssetBundle(itemType, item.ChildMasterId, item.Params);
		}
		yield return SingletonMonoBehaviour<ResourceService>.Instance.FetchAsObservable().ToYieldInstruction();
		popup.Prepare(context, response);
		popup.Open();
		// Take(1) ends the wait at the first close.
		yield return popup.OnCloseAsObservable().Take(1).ToYieldInstruction();
		Object.Destroy(popup.gameObject);
		SingletonMonoBehaviour<ResourceService>.Instance.UnloadAssets(loadLevel);
	}

	protected override void PrepareOnce()
	{
		okButton.OnClickAsObservable().Subscribe(delegate
		{
			OnClickOk();
		})
			.AddTo(this);
		OnOpenAsObservable().Subscribe(delegate
		{
			// The bonus cards play only when the result lists at least one bonus.
			if (response.PointBonuses.IsPresent())
			{
				StartCoroutine(ShowBonusAnimationCoroutine(response.PointBonuses));
			}
		});
		OnCloseAsObservable().Subscribe(delegate
		{
			context = null;
			response = null;
		});
	}

	public void Prepare(EventContext context, API.EventPointResultResponse response)
	{
		this.context = context;
		this.response = response;
		PrepareScore();
		PrepareNextPointBonus();
	}

	private void PrepareScore()
	{
		basePointLabel.text = $"{response.BasePoint.ToString("N0")}pt";
		feverRateLabel.text = $"×{response.FeverRate:0.0}";
		rareRateLabel.text = $"×{response.RareRate:0.0}";
		// The multiplier row appears only for a positive MultiRate. Rates print to one decimal, so
		// 1.5 shows as "×1.5".
		if (response.MultiRate > 0f)
		{
			multiRateTransform.gameObject.SetActive(value: true);
			multiRateLabel.text = $"×{response.MultiRate:0.0}";
		}
		else
		{
			multiRateTransform.gameObject.SetActive(value: false);
		}
		acquirePointLabel.text = $"{response.AcquirePoint.ToString("N0")}pt";
		totalPointLabel.text = $"{response.RankingPoint.Point.ToString("N0")}pt";
	}

	private void PrepareNextPointBonus()
	{
		API.PointBonusResponse nextPointBonus = context.GetNextPointBonus();
		ItemIconPart instance = nextBonusIconAnchor.GetInstance<ItemIconPart>();
		instance.Prepare((ItemType)nextPointBonus.ItemTypeId, nextPointBonus.ChildMasterId, nextPointBonus.Params);
		nextBonusNameLabel.text = $"{nextPointBonus.Name}×{nextPointBonus.Count}";
		// Once every bonus is received, the icon is hidden and dashes replace the name and the
		// points.
		if (context.IsReceivedAllPointBonuses())
		{
			nextBonusIconAnchor.gameObject.SetActive(value: false);
			nextBonusNameLabel.text = "-";
			nextBonusPointLabel.text = "- pt";
		}
		else
		{
			nextBonusIconAnchor.gameObject.SetActive(value: true);
			nextBonusNameLabel.text = $"{nextPointBonus.Name}×{nextPointBonus.Count}";
			// Remaining points are clamped at zero: with 5000 needed, 3200 points shows "1,800pt"
			// and 6000 points shows "0pt".
			nextBonusPointLabel.text = $"{Mathf.Max(nextPointBonus.NecessaryPoint - context.UserData.Point, 0).ToString("N0")}pt";
		}
	}

	private Transform BonusAnimationTransform
	{
		get
		{
			// Built lazily under the object named L5. After it is destroyed, Unity's overloaded
			// null check treats the field as null, so a later access builds a new one.
			if (bonusAnimationTransform == null)
			{
				bonusAnimationTransform = NGUITools.AddChild(GameObject.Find("L5"), bonusAnimationPrefab).transform;
			}
			return bonusAnimationTransform;
		}
	}

	private void OnClickOk()
	{
		Close();
	}

	private IEnumerator ShowBonusAnimationCoroutine(List<API.PointBonusResponse> bonusList)
	{
		BonusAnimationTransform.gameObject.SetActive(value: true);
		// Cards play one after another, and each waits for a click before the next one appears.
		foreach (API.PointBonusResponse bonus in bonusList)
		{
			yield return ShowBonusAnimationCore(bonus);
		}
		BonusAnimationTransform.gameObject.SetActive(value: false);
		Object.Destroy(bonusAnimationTransform.gameObject);
	}

	private IEnumerator ShowBonusAnimationCore(API.PointBonusResponse bonus)
	{
		Transform popupTransform = BonusAnimationTransform.Find("PopUp");
		Transform itemTransform = popupTransform.Find("GetItem");
		Transform overlayTransform = BonusAnimationTransform.Find("overlay");
		Transform itemIconTransform = itemTransform.Find("ItemIcon");
		itemTransform.FindComponent<UILabel>("ItemName").text = $"{bonus.Name}×{bonus.Count}";
		itemIconTransform.GetComponent<UI2DSprite>().sprite2D = Item.FindSprite((ItemType)bonus.ItemTypeId, bonus.ChildMasterId, bonus.Params);
		UILabel titleLabel = itemTransform.FindComponent<UILabel>("Title");
		titleLabel.text = "ポイント報酬GET!";
		SoundEffect.PlaySE(SingletonMonoBehaviour<AudioService>.Instance, SoundEffect.Key.GetItem);
		// The card stays up until a left mouse press is seen.
		yield return MouseDownStream().ToYieldInstruction();
	}

	public System.IObservable<UniRx.Unit> MouseDownStream()
	{
		// Checks each Update frame for a left button press and completes after the first one.
		return this.UpdateAsObservable().Where((UniRx.Unit _) => Input.GetMouseButtonDown(0)).Take(1);
	}
}
