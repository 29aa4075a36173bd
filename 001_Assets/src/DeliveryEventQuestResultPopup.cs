/*
 * Shows the result of a delivery event quest: the points earned, the delivery item, and each party
 * unit with its awakening, rarity, bonus rate and an idle animation. WaitForPopupClose is a
 * coroutine that builds the popup and fills the static unitMap with a Hero for each party unit. It
 * then queues the motion, dress-up and item icon bundles and waits for the fetch. After that it
 * prepares and opens the popup, waits for the close, destroys the popup and unloads its assets.
 * PrepareScore reads unitMap by user unit id, so the map must have been filled from the same
 * response. While the popup is open its draw queue offset is raised, and it is restored on close.
 */
using System;
using Object = UnityEngine.Object;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using API;
using Library_SpriteStudio.Utility;

public class DeliveryEventQuestResultPopup : PopupComponent {
	[SerializeField]
	private Transform popupTransform;

	/// <summary>OKボタン.</summary>
	[SerializeField]
	private UIButton okButton;

	[SerializeField]
	private UILabel basePointLabel;

	[SerializeField]
	private UILabel feverPointLabel;

	[SerializeField]
	private UILabel rarePointLabel;

	[SerializeField]
	private UILabel acuirePointLabel;

	[SerializeField]
	private UI2DSprite deliveryItemIconSprite;

	[SerializeField]
	private UILabel deliveryItemNameLabel;

	/// <summary>ユニット表示先の root.</summary>
	[SerializeField]
	private Transform unitTransform;

	private EventContext context;

	private DeliveryEventPointResultResponse response;

	/// <summary>ユニットマップ.</summary>
	private static Dictionary<string, Unit> unitMap;

	/// <summary>RenderQueue値退避用.</summary>
	private int defaultRenderQueue;

	/// <summary>ポップアップ画面が非表示になるまで待機します.</summary>
	public static IEnumerator WaitForPopupClose(EventContext context, DeliveryEventPointResultResponse response)
	{
		var popup = PopupComponent.PreparePopupPrefab<DeliveryEventQuestResultPopup>("CaravanEvent/Prefabs", "CaravanEventQuestResultPopup");

		// The popup's instance id is used as the load level, so the assets fetched for this popup
		// are unloaded together at the end.
		var loadLevel = popup.GetInstanceID();
		SingletonMonoBehaviour<ResourceService>.Instance.AddLoadLevel(loadLevel);

		// The map is rebuilt on every call. Dictionary.Add throws if two party units produce the
		// same unit Id.
		unitMap = new Dictionary<string, Unit>();

		foreach (var unitInfo in response.PartyUnits)
		{
			var unit = Hero.Create(unitInfo.UserUnit);
			unitMap.Add(unit.Id, unit);

			SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(unit.CurrentMotionAssetBundlePath);
			unit.EquippedDressupParts.ForEach((item) => {
				SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(item.PartsAssetBundlePath);
			});
		}
		SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(AssetPath.DeliveryItemIconAssetBundlePath(response.DeliveryItemId));

		// Waits until every queued bundle is fetched, which lets PrepareScore load sprites and
		// build actors synchronously.
		yield return SingletonMonoBehaviour<ResourceService>.Instance.FetchAsObservable().ToYieldInstruction();

		popup.Prepare(context, response);
		popup.Open();

		// Take(1) ends the wait at the first close.
		yield return popup.OnCloseAsObservable().Take(1).ToYieldInstruction();

		GameObject.Destroy(popup.gameObject);

		SingletonMonoBehaviour<ResourceService>.Instance.UnloadAssets(loadLevel);
	}

	protected override void PrepareOnce()
	{
		this.okButton.OnClickAsObservable().Subscribe(_ => {
			this.OnClickOk();
		}).AddTo(this);

		// On close, the saved draw queue offset is restored and the context and response are
		// released.
		this.OnCloseAsObservable().Subscribe(_ => {
			// RenderQueue値を戻す.
			this.TeardownRenderQueue();
			this.context = null;
			this.response = null;
		});
	}

	/// <summary>Prepare the specified context and response.</summary>
	public void Prepare(EventContext context, DeliveryEventPointResultResponse response)
	{
		this.context = context;
		this.response = response;

		this.PrepareScore();
	}

	private void PrepareScore()
	{
		this.deliveryItemNameLabel.text = this.response.DeliveryItemName;
		this.deliveryItemIconSprite.sprite2D = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite(AssetPath.DeliveryItemIconPath(this.response.DeliveryItemId));

		var basePoint = this.response.BasePoint;
		var bonusPoint = this.response.FeverPoint;
		var rarePoint = this.response.RarePoint;
		var acuirePoint = this.response.AcquirePoint;
		string basePointLabel = basePoint.ToString("N0");
		string bonusPointLabel = bonusPoint.ToString("N0");
		string rarePointLabel = rarePoint.ToString("N0");
		string acuirePointLabel = acuirePoint.ToString("N0");

		this.basePointLabel.text = "{0}{1}獲得".F(basePointLabel, this.response.DeliveryItemUnitName);
		this.feverPointLabel.text = "{0}{1}".F(bonusPointLabel, this.response.DeliveryItemUnitName);
		this.rarePointLabel.text = "{0}{1}".F(rarePointLabel, this.response.DeliveryItemUnitName);

		var index = 0;
		foreach (var unitInfo in this.response.PartyUnits)
		{
			var userUnit = unitInfo.UserUnit;
			// Each party unit fills the child named by its zero-based index, so the prefab needs
			// children "0", "1" and so on for the whole party. The slot stays inactive while it is
			// being filled.
			var unitObject = this.unitTransform.Find(index.ToString());
			unitObject.gameObject.SetActive(false);

			if (userUnit.AwakeCount > 0)
			{
				var awakeObject = unitObject.Find("Status");
				awakeObject.Find("Awake").GetComponent<UILabel>().text = "+{0}".F(userUnit.AwakeCount);
				awakeObject.gameObject.SetActive(true);
			}

			// The child under Rare is picked by the rarity id. The Status and Bonus children are
			// activated only when their values are positive; otherwise they keep the state the
			// prefab gives them.
			var rareObject = unitObject.Find("Rare/{0}".F(userUnit.Master.RarityId));
			rareObject.gameObject.SetActive(true);

			if (unitInfo.Rate > 0)
			{
				var bonusObject = unitObject.Find("Bonus");
				// Rate is a fraction: 0.15 becomes 15 and shows as "15%UP", and 0.125 shows as
				// "12.5%UP".
				bonusObject.Find("Label").GetComponent<UILabel>().text = "{0:##.#}%UP".F(unitInfo.Rate * 100);
				bonusObject.gameObject.SetActive(true);
			}

			// キャラクター.
			var unit = DeliveryEventQuestResultPopup.unitMap[userUnit.Id];
			var parentObject = unitObject.Find("Character");
			var motion = this.CreateMotionObject(unit, parentObject);
			motion.SetActive(true);

			// モーション.
			var actor = motion.GetComponent<UIActor>();
			actor.Prepare(unit);
			actor.Animation.MyPageIdle();

			unitObject.gameObject.SetActive(true);

			index++;
		}

		this.acuirePointLabel.text = "{0}{1}".F(acuirePointLabel, this.response.DeliveryItemUnitName);

		// RenderQueue値変更.
		this.PrepareRenderQueue();
	}

	private void PrepareRenderQueue()
	{
		var drawer = Parts.ManagerDrawGetParent(this.gameObject);
		// If no drawing manager is found above the popup, the draw queue is left unchanged.
		// Otherwise the current offset is saved for TeardownRenderQueue and then replaced with
		// 3400.
		if (drawer == null)
		{
			return;
		}

		// RenderQueue値退避.
		this.defaultRenderQueue = drawer.OffsetDrawQueue;

		// RenderQueue値変更.
		drawer.OffsetDrawQueue = 3400;
	}

	private void TeardownRenderQueue()
	{
		var drawer = Parts.ManagerDrawGetParent(this.gameObject);
		if (drawer == null)
		{
			return;
		}
		drawer.OffsetDrawQueue = this.defaultRenderQueue;
	}

	/// <summary>Ons the click ok.</summary>
	private void OnClickOk()
	{
		this.Close();
	}

	/// <summary>
	/// 生成.
	/// </summary>
	private GameObject CreateMotionObject(Unit unit, Transform unitTransform)
	{
		// An existing UnitMotion child is reused rather than creating a second actor. A new actor
		// is scaled to 0.6 and raised by 15 units.
		var motion = unitTransform.Find("UnitMotion");
		if (motion != null)
		{
			return motion.gameObject;
		}

		var actor = UIActorService.Instance.Create(unit, unitTransform.gameObject);
		actor.ContainerScale = new Vector3(0.6f, 0.6f, 0.6f);
		actor.ContainerPosition = new Vector3(0, 15, 0);
		return actor.gameObject;
	}

	/// <summary>
	/// MouseDown イベント監視ストリームを返します.
	/// </summary>
	public IObservable<UniRx.Unit> MouseDownStream()
	{
		// Emits once, on the first frame the left mouse button goes down, and then completes.
		return this.UpdateAsObservable().Where(_ => Input.GetMouseButtonDown(0)).Take(1);
	}
}
