/*
 * Runs the exchange screen where dressup item trades are listed by dressup position and previewed
 * on a character. PrepareAsync requests the page data, builds the unit, groups the trades into
 * itemTradeMap, queues asset fetches and sets the default balloon and description texts.
 * PrepareOnce caches UI references and registers the three screen sections; once asset bundles are
 * prepared it creates the actor, fills the medal counters and fills one numbered carousel per
 * non-Skin position. itemTradeMap and unit come from PrepareAsync and are read in that callback,
 * so they must be set before it runs. Row clicks preview items and open the trade popup, and
 * ReloadPage refreshes everything after a trade.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UniLinq;
using UniRx;
using UnityEngine;

public class BoutiquePage : ObservablePage, IBoutiqueDescriptionObserver, IBoutiqueListItemSelectObserver
{
	/// <summary>
	/// Built by CreateUnit from the page response; WillFetchResource queues its motion asset
	/// bundle.
	/// </summary>
	public Unit unit;
	private UIActor unitMotion;
	/// <summary>
	/// Holds a key for every DressupPositionType value, with an empty list where no trade matches;
	/// carousels are numbered in this map's enumeration order.
	/// </summary>
	private Dictionary<DressupPositionType, List<ItemTrade>> itemTradeMap;

	private BoutiqueDescription boutiqueDescription;

	private UILabel medal1Text;
	private UILabel medal2Text;
	private UILabel medal3Text;
	private UILabel medal4Text;

	private GameObject balloon;
	private UILabel balloonText;

	/// <summary>
	/// Row currently selected in a carousel, or null when none is; OnListItemClick compares it with
	/// the clicked row to tell select from deselect.
	/// </summary>
	private Transform selectItemTransform;

	/// <summary>
	/// Both defaults are restored whenever the selection is cleared; each stays null if the
	/// response text was empty.
	/// </summary>
	private string defaultBalloonText;
	private string defaultPageDescription;
	private UILabel defaultText;

	protected override void PrepareOnce()
	{
		UseBGM(PageBgm.MyPage);

		HideFooter();
		HideSubFooter();

		UseBackground("MyPage/BoutiqueBG");

		PrepareCache();
		PreparePart();

		// Actor creation and carousel filling wait for the asset-bundle preparation signal, after
		// the fetches queued in WillFetchResource.
		OnPrepareAssetBundleAsObservable().Subscribe(_ =>
		{
			unitMotion = CreateUnitMotion(unit);

			PreparePossession();
			PrepareItemView();

			var backButton = transform.Find("ChangeOfClothes/Select/Bottom/BackButton/BackButton").GetComponent<UIButton>();
			backButton.SetOnClick(() => Page.manager.OnBackTap());
		});

		// On teardown, carousels are cleared and any previewed items are detached from the actor.
		OnTeardownAsObservable().Subscribe(_ =>
		{
			RemoveItems();
		});
	}

	protected override void PrepareAsync(Action<bool> complation)
	{
		var boutiquePageRequest = new API.BoutiquePageRequest();
		boutiquePageRequest.PageId = 4;

		API.Requester.StartWith(boutiquePageRequest).Done(res =>
		{
			var response = (API.BoutiquePageResponse)res;

			this.unit = CreateUnit(response.UnitMasterData);

			// The item list is stored before the trades are parsed.
			SingletonMonoBehaviour<UserService>.Instance.PrepareItemList(response.Items);

			PrepareItemTradeResponse(response.ItemTrades);

			// Must follow PrepareItemTradeResponse, because it iterates itemTradeMap.
			WillFetchResource();

			// With an empty text the balloon keeps the hidden state set in PrepareCache.
			if (!string.IsNullOrEmpty(response.ItemTradePage.BalloonText))
			{
				defaultBalloonText = response.ItemTradePage.BalloonText;

				ShowBalloonText(defaultBalloonText);
			}

			if (!string.IsNullOrEmpty(response.ItemTradePage.PageDescription))
			{
				defaultPageDescription = response.ItemTradePage.PageDescription;

				// defaultText was cached in PrepareCache, so PrepareOnce must have run before this
				// callback.
				defaultText.text = defaultPageDescription;

				ShowDefaultText();
			}

			complation(true);
		}).Fail(() =>
		{
			complation(false);
		});
	}

	/// <summary>
	/// Only queues fetches: the unit's motion bundle and, for every trade, the item's asset bundle
	/// plus its dressup parts bundle; the loading itself happens elsewhere.
	/// </summary>
	private void WillFetchResource()
	{
		SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(unit.CurrentMotionAssetBundlePath, 0, false);
		foreach (var pair in itemTradeMap)
		{
			foreach (var itemtrade in pair.Value) //装備アイテム数回ループする
			{
				Item.WillFetchAssetBundle((ItemType) itemtrade.Item.TypeId, itemtrade.Item.ChildMasterId, itemtrade.Item.Params);
				SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(DressupItem.PartsAssetBundlePathById(itemtrade.Item.ChildMasterId), 0, false);
			}
		}
	}

	/// <summary>
	/// Each section gets two points, given in ChangeOfClothes local coordinates and turned into
	/// world space with TransformPoint: medals at y 780 and 442, character at x -950 and 0, list at
	/// y -900 and -292.
	/// </summary>
	private void PreparePart()
	{
		Transform mypageRoot = transform.Find("ChangeOfClothes");

		GameObject medal = mypageRoot.Find("MedalAnchor").gameObject;
		AddPart(medal, mypageRoot.TransformPoint(new Vector3(0.0f, 780f, 0.0f)), mypageRoot.TransformPoint(new Vector3(0.0f, 442f, 0.0f)));			// 画面上部のメダル一覧

		GameObject character = mypageRoot.Find("Character").gameObject;
		AddPart(character, mypageRoot.TransformPoint(new Vector3(-950f, 200f, 0.0f)), mypageRoot.TransformPoint(new Vector3(0.0f, 200f, 0.0f)));	// キャラクターの画像と吹き出し

		GameObject select = mypageRoot.Find("Select").gameObject;
		AddPart(select, mypageRoot.TransformPoint(new Vector3(0f, -900f, 0f)), mypageRoot.TransformPoint(new Vector3(0f, -292f, 0f)));	// 画面下半分の一覧
	}

	private void PrepareCache()
	{
		medal1Text = transform.Find("ChangeOfClothes/MedalAnchor/Medal1/Number").GetComponent<UILabel>();
		medal2Text = transform.Find("ChangeOfClothes/MedalAnchor/Medal2/Number").GetComponent<UILabel>();
		medal3Text = transform.Find("ChangeOfClothes/MedalAnchor/Medal3/Number").GetComponent<UILabel>();
		medal4Text = transform.Find("ChangeOfClothes/MedalAnchor/Medal4/Number").GetComponent<UILabel>();

		balloon = transform.Find("ChangeOfClothes/Character/BalloonAnchor").gameObject;
		balloonText = balloon.transform.Find("BalloonTween/Label").GetComponent<UILabel>();

		// The balloon stays hidden until ShowBalloonText receives a non-empty text.
		balloon.SetActive(false);

		defaultText = transform.Find("ChangeOfClothes/Select/DescriptionLine/Empty/Label").GetComponent<UILabel>();

		boutiqueDescription = transform.Find("ChangeOfClothes/Select/Description").GetComponent<BoutiqueDescription>();
		boutiqueDescription.Prepare(this);
		boutiqueDescription.PrepareCache();
		// The description panel stays hidden until a row is selected; HideDefaultText shows it.
		boutiqueDescription.gameObject.SetActive(false);

		Transform item = transform.Find("ChangeOfClothes/Select/Item");
		// Children without a BoutiqueCarousel are skipped.
		foreach (Transform child in item)
		{
			var boutiqueCarousel = child.GetComponent<BoutiqueCarousel>(); 

			if (boutiqueCarousel == null)
				continue;

			boutiqueCarousel.PrepareCache();
		}
	}

	//装備交換一覧を表示する
	public void PrepareItemView()
	{
		// Carousels are named "1", "2", … and handed out in map order, skipping Skin; for example,
		// if Skin is the second key, the third key's trades go to carousel "2".
		int count = 1;
		foreach (var content in itemTradeMap)
		{
			List<ItemTrade> values = content.Value;
			DressupPositionType key = content.Key;
			if (key == DressupPositionType.Skin)
			{
				continue;
			}

			BoutiqueCarousel boutique = transform.Find(string.Format("ChangeOfClothes/Select/Item/{0}", count++)).GetComponent<BoutiqueCarousel>();
			boutique.Prepare(this, values);
		}
	}

	/// <summary>
	/// Rebuilds the map from scratch, so it can be called again after a trade. A trade whose
	/// DressupItemPartsType equals no enum value is dropped.
	/// </summary>
	private void PrepareItemTradeResponse(List<API.ItemTradeResponse> itemTradeResponces)
	{
		itemTradeMap = new Dictionary<DressupPositionType, List<ItemTrade>>();
		List<ItemTrade> itemTrades = itemTradeResponces.Select(item => new ItemTrade(item)).ToList();

		foreach (DressupPositionType positionType in Enum.GetValues(typeof(DressupPositionType)))
		{
			DressupPositionType type = positionType;
			// ToList runs the query at once, so each list holds only the trades of this position.
			List<ItemTrade> list = (from item in itemTrades where item.DressupItemPartsType == type select item).ToList();
			itemTradeMap.Add(type, list);
		}
	}

	/// <summary>
	/// Called again from ReloadPage so the counters show medals spent in a trade.
	/// </summary>
	public void PreparePossession()
	{
		medal1Text.text = SingletonMonoBehaviour<UserService>.Instance.Player.MedalCount.ToString();
		medal2Text.text = SingletonMonoBehaviour<UserService>.Instance.Player.DressMedalCount.ToString();
		medal3Text.text = SingletonMonoBehaviour<UserService>.Instance.Player.MultiMedalCount.ToString();
		medal4Text.text = SingletonMonoBehaviour<UserService>.Instance.Player.GuildMedalCount.ToString();
	}

	/// <summary>
	/// Walks the same numbering as PrepareItemView, so carousel N is cleared for the same position
	/// it was filled for. AddMissingComponent adds a BoutiqueCarousel if the child has none.
	/// Afterwards the actor loses its previewed items, goes back to idle, and the selection and
	/// texts return to their defaults.
	/// </summary>
	public void RemoveItems()
	{
		int count = 1;
		foreach (var content in itemTradeMap)
		{
			List<ItemTrade> values = content.Value;
			DressupPositionType key = content.Key;
			{
				if (key == DressupPositionType.Skin)
				{
					continue;
				}

				var boutiqueCarousel = transform.Find(string.Format("ChangeOfClothes/Select/Item/{0}", count++)).gameObject.AddMissingComponent<BoutiqueCarousel>();
				boutiqueCarousel.DestroyItems();
			}
		}

        unitMotion.Animation.DressupHelper.DetachItems();
        unitMotion.Animation.MyPageIdle();

		ShowDefaultText();

		selectItemTransform = null;

		ShowBalloonText(defaultBalloonText);
	}

	/// <summary>
	/// Without an argument it only refills the carousels. With one, it looks up the refreshed trade
	/// with the same Id and position and selects its row again.
	/// </summary>
	public void Rebuild(ItemTrade oldItemTrade = null)
	{
		RemoveItems();
		PrepareItemView();

		if (oldItemTrade != null)
		{
			if (!itemTradeMap.ContainsKey(oldItemTrade.DressupItemPartsType))
				return;

			//未更新の装備交換一式を探す
			ItemTrade itemTrade = itemTradeMap[oldItemTrade.DressupItemPartsType].Find(item => item.Id == oldItemTrade.Id);

			//更新するボタンの番号を出す
			int tabCounter = itemTradeMap.Keys.ToList().IndexOf(oldItemTrade.DressupItemPartsType) + 1;

			// The tab name is the position's index in the map keys plus one; for example, the
			// third key gives "3".
			Transform tab = transform.Find(string.Format("ChangeOfClothes/Select/Item/{0}", tabCounter));

			// A missing tab ends the method with nothing selected.
			if (tab == null)
				return;

			BoutiqueCarousel boutiqueCarousel = tab.GetComponent<BoutiqueCarousel>();
			//更新する装備一式のボタンを探す
			var target = boutiqueCarousel.FocusItemTrade(itemTrade);

			// RemoveItems has already cleared selectItemTransform, so this click always counts as
			// a new selection.
			if (target != null)
			{
				OnListItemClick(itemTrade, target);
			}
		}
	}

	/// <summary>
	/// The hero starts at level 1 with an empty DressupMap, so it wears nothing until a row is
	/// selected.
	/// </summary>
	public Unit CreateUnit(API.UnitMasterDataResponse unitMasterData)
	{
		var parameter = new Unit.Parameter();
		parameter.masterId = unitMasterData.Id;
		parameter.maxHp = unitMasterData.MaxHp;
		parameter.level = 1;
		parameter.master = UnitMasterData.CreateHero(unitMasterData);

		var unit = new Unit(parameter.masterId.ToString(), UnitType.Hero, parameter);
		unit.DressupMap = new Dictionary<DressupPositionType, int>();
		return unit;
	}

	/// <summary>
	/// The actor is placed under Character/Unit and enlarged 1.4 times on every axis.
	/// </summary>
	private UIActor CreateUnitMotion(Unit unit)
	{
		Transform transform = this.transform.Find("ChangeOfClothes/Character/Unit");
		var uiActor = UIActorService.Instance.Create(unit, transform.gameObject);
		uiActor.ContainerScale = new Vector3(1.4f, 1.4f, 1.4f);

		uiActor.Animation.MyPageIdle();

		return uiActor;
	}

	/// <summary>
	/// Picks a loop animation for the slot being previewed; head types, Skin and any unlisted type
	/// use "m_idle". For example, FaceGlass plays "face" and Tail plays "hip".
	/// </summary>
	private void PlayUnitAnimation(DressupEquipableType type)
	{
		string name = "m_idle";
		switch (type)
		{
			case DressupEquipableType.HeadHat:
			case DressupEquipableType.HeadBand:
			case DressupEquipableType.HeadSide:
				name = "m_idle";
				break;
			case DressupEquipableType.FaceMask:
			case DressupEquipableType.FaceGlass:
				name = "face";
				break;
			case DressupEquipableType.Neck:
				name = "neck";
				break;
			case DressupEquipableType.Back:
				name = "back";
				break;
			case DressupEquipableType.Tail:
				name = "hip";
				break;
			case DressupEquipableType.Skin:
				name = "m_idle";
				break;
		}
		if (name != null)
		{
			this.unitMotion.Animation.PlayLoopAnimation(name);
		}
	}

	/// <summary>
	/// The default text's parent is shown only when a page description was received, so an empty
	/// description leaves the area blank.
	/// </summary>
	private void ShowDefaultText()
	{
		boutiqueDescription.gameObject.SetActive(false);

		if (!string.IsNullOrEmpty(defaultPageDescription))
		{
			defaultText.transform.parent.gameObject.SetActive(true);
		}
		else
		{
			defaultText.transform.parent.gameObject.SetActive(false);
		}
	}

    private void HideDefaultText()
    {
        defaultText.transform.parent.gameObject.SetActive(false);
        boutiqueDescription.gameObject.SetActive(true);
    }

    /// <summary>
    /// Null or empty text hides the balloon instead of showing an empty one.
    /// </summary>
    private void ShowBalloonText(string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			balloon.SetActive(false);
		}
		else
		{
			balloon.SetActive(true);
			balloonText.text = text;
		}		
	}

	public void OnTabClick(GameObject go)
	{
		// The tab's GameObject name must be a number matching a carousel name, or int.Parse
		// throws.
		int index = int.Parse(go.name);

		BoutiqueCarousel boutiqueCarousel = transform.Find(string.Format("ChangeOfClothes/Select/Item/{0}", index)).GetComponent<BoutiqueCarousel>();
		boutiqueCarousel.TabSelect();
	}

	/// <summary>
	/// The clicked row's overlay is flipped first. Trace for a new row: its overlay goes off→on,
	/// the old row's overlay is cleared, and the new row is selected. Trace for the selected row:
	/// its overlay goes on→off, the shared clear keeps it off, and the selection is dropped. Items
	/// are always detached before anything new is attached.
	/// </summary>
	public void OnListItemClick(ItemTrade itemTrade, Transform target)
	{
		var overlay = target.Find("Overlay").gameObject;
		overlay.SetActive(!overlay.activeSelf);

		if (selectItemTransform != null)
		{
			selectItemTransform.Find("Overlay").gameObject.SetActive(false);
			unitMotion.Animation.DressupHelper.DetachItems();
		}

		if (selectItemTransform != target)
		{
			HideDefaultText();
			selectItemTransform = target;
			boutiqueDescription.UpdateParameter(itemTrade);

			DressupItem dressupItem = new DressupItem(itemTrade.Item.ChildMasterId, itemTrade.ItemMaster.Params);
			// Skin items are not attached to the actor; they only change the animation and the
			// balloon.
			if (dressupItem.EquipableType != DressupEquipableType.Skin)
			{
				unitMotion.gameObject.SetActive(true);
				unitMotion.Animation.AttachItem(dressupItem);
			}

			PlayUnitAnimation(dressupItem.EquipableType);

			// Items without their own balloon text fall back to the page default.
			ShowBalloonText(string.IsNullOrEmpty(dressupItem.BoutiqueBalloon) ? defaultBalloonText : dressupItem.BoutiqueBalloon);
		}
		else
		{
			selectItemTransform = null;

			ShowDefaultText();

			ShowBalloonText(defaultBalloonText);
		}
	}

	/// <summary>
	/// An expired trade shows a popup and then refills the list with nothing selected. Otherwise
	/// isPrimary chooses the first or second cost item and its count, which go to ItemTradePopup
	/// with the matching medal sprite.
	/// </summary>
	public void OnTradeClick(ItemTrade itemTrade, bool isPrimary)
	{
		//期限切れ
		if (!itemTrade.CanTrade)
		{
			string errorMessage = "商品の交換期限が過ぎているため交換できません";
			Popup.Instance.Open(errorMessage).Done(() => { Rebuild(); });
			return;
		}

		API.ItemMasterResponse itemResponse;
		int itemCount;

		string medalImageName = string.Empty;

		//メダルが1つ目か2つ目か決める
		if (isPrimary)
		{
			itemResponse = itemTrade.PrimaryTradeItem;
			itemCount = itemTrade.PrimaryTradeItemCount;
			isPrimary = true;
		}
		else
		{
			itemResponse = itemTrade.SecondaryTradeItem;
			itemCount = itemTrade.SecondaryTradeItemCount;
			isPrimary = false;
		}

		medalImageName = Item.GetMedalIconSpriteName(itemResponse.Id);

		var itemTradePopup =
			PopupComponent.PreparePopupPrefab<ItemTradePopup>("MyPage/Prefabs", "ItemTradePopup", null);
		itemTradePopup.Prepare(itemTrade, itemResponse, medalImageName, itemCount, this, 4, isPrimary);
	}

	/// <summary>
	/// After a trade: stores the new item list, queues assets only for trades not already in the
	/// map, and after the fetch rebuilds the map, the medal counters and the selection.
	/// </summary>
	public void ReloadPage(API.ExecuteItemTradeResponse response, ItemTrade itemTrade)
	{
		SingletonMonoBehaviour<UserService>.Instance.PrepareItemList(response.Items);

		// Ids of every trade currently known, across all positions.
		var figureIds = itemTradeMap.SelectMany(x => x.Value).Select(x => x.Id).ToList();

		foreach (var itemTradeRes in response.ItemTrades)
		{
			if(figureIds.Contains(itemTradeRes.Id))
				continue;

			SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(AssetPath.GetItem((ItemType)itemTradeRes.Item.TypeId, itemTradeRes.Item.ChildMasterId, itemTradeRes.Item.Params), 0, false);
			SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(DressupItem.PartsAssetBundlePathById(itemTradeRes.Item.ChildMasterId), 0, false);
		}

		// The map is replaced only after the fetch completes, so carousels are refilled once their
		// new assets have loaded.
		SingletonMonoBehaviour<ResourceService>.Instance.FetchAsObservable().Subscribe(observer =>
		{
			PrepareItemTradeResponse(response.ItemTrades);
			PreparePossession();
			Rebuild(itemTrade);
		});
	}

	/// <summary>
	/// Messages are joined with no separator; an empty Messages list gives an empty string.
	/// </summary>
	public string GetMessage(API.ExecuteItemTradeResponse response)
	{
		var sb = new StringBuilder();
		foreach (var line in response.Messages)
		{
			sb.Append(line);
		}
		return sb.ToString();
	}
}
