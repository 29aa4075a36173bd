/// <summary>
/// Renders one inventory entry from an Item and routes its use button by item type. Prepare fills
/// the title, count and icon, then shows either the ButtonON block with a clickable use button or
/// the ButtonOFF block with only the description, as IsShowUseButton decides. A click goes to
/// OnUseButtonClick, which either opens another page (first pushing the current page onto
/// Page.stack and tearing it down) or, for player items, sends a use request to the server. After
/// that request returns, the entry re-renders from UserService.ItemList or destroys itself when
/// none remain, then runs the stored afterUse callback.
/// </summary>
public class ItemListItem : UnityEngine.MonoBehaviour
{
	/// <summary>
	/// Set only by the two-argument Prepare and invoked only after a player item use returns; the
	/// re-render after use calls the one-argument overload, so the callback survives it.
	/// </summary>
	private System.Action afterUse;

	/// <summary>
	/// Only PlayerItem is consumed in place; every other usable type opens another page.
	/// </summary>
	public bool IsDirectAvailable(ItemType itemType)
	{
		return itemType == ItemType.PlayerItem;
	}

	/// <summary>
	/// Each type listed here has a matching case in OnUseButtonClick; adding a type here without a
	/// case there gives a use button whose click has no effect.
	/// </summary>
	private bool IsToPage(ItemType itemType)
	{
		switch (itemType)
		{
		case ItemType.GachaTicket:
		case ItemType.UnitCompositeMaterial:
		case ItemType.UnitSkillMaterial:
		case ItemType.UnitExceedLimitItem:
		case ItemType.UnlockQuestItem:
		case ItemType.EvolutionMaterial:
		case ItemType.DressupItem:
		case ItemType.RegaliaUnlockItem:
		case ItemType.RegaliaCompositeMaterial:
		case ItemType.RegaliaEvolutionMaterial:
		case ItemType.UnlockStoryItem:
			return true;
		default:
			return false;
		}
	}

	private bool IsShowUseButton(ItemType itemType)
	{
		return IsDirectAvailable(itemType) || IsToPage(itemType);
	}

	public void Prepare(Item item, System.Action afterUse)
	{
		// The callback is stored before rendering so the button bound below can reach it through
		// UsePlayerItem.
		this.afterUse = afterUse;
		Prepare(item);
	}

	public void Prepare(Item item)
	{
		// Children are found by path; if one is missing, Find returns null and the GetComponent
		// call on it throws.
		UILabel titleLabel = transform.Find("TitleLabel").GetComponent<UILabel>();
		UILabel dateLabel = transform.Find("DateLabel").GetComponent<UILabel>();
		UI2DSprite iconSprite = transform.Find("IconBG/Sprite").GetComponent<UI2DSprite>();
		UnityEngine.Transform buttonOn = transform.Find("ButtonON");
		UnityEngine.Transform buttonOff = transform.Find("ButtonOFF");
		titleLabel.text = item.Name;
		dateLabel.text = string.Format("所持数ｘ{0}", item.Count);
		iconSprite.sprite2D = Item.FindSprite(item.ItemType, item.Id, item.Params);
		if (IsShowUseButton(item.ItemType))
		{
			buttonOn.gameObject.SetActive(true);
			buttonOff.gameObject.SetActive(false);
			UILabel detailLabel = buttonOn.Find("DetailLabel").GetComponent<UILabel>();
			detailLabel.text = item.Description;
			UILabelTool.Wrap(detailLabel);
			UIButton useButton = buttonOn.Find("Button").GetComponent<UIButton>();
			// The lambda captures this item instance, so a later re-render after use binds the
			// updated item instead.
			UIButtonExtensions.SetOnClick(useButton, () => OnUseButtonClick(item));
		}
		else
		{
			buttonOn.gameObject.SetActive(false);
			buttonOff.gameObject.SetActive(true);
			UILabel detailLabel = buttonOff.Find("DetailLabel").GetComponent<UILabel>();
			detailLabel.text = item.Description;
		}
	}

	private void OnUseButtonClick(Item item)
	{
		// Types without a case here fall through and do nothing.
		switch (item.ItemType)
		{
		case ItemType.UnitCompositeMaterial:
		case ItemType.UnitSkillMaterial:
			PrepareListPage(UnitListPage.Action.COMPOSITE);
			break;
		case ItemType.UnitExceedLimitItem:
			PrepareAwakeListPage(item);
			break;
		case ItemType.EvolutionMaterial:
			PrepareListPage(UnitListPage.Action.EVOLUTION);
			break;
		case ItemType.DressupItem:
			PrepareListPage(UnitListPage.Action.DRESS_UP);
			break;
		case ItemType.UnlockQuestItem:
			PrepareUnlockQuestPage();
			break;
		case ItemType.PlayerItem:
			UsePlayerItem(item);
			break;
		case ItemType.RegaliaUnlockItem:
			PrepareUnlockRegaliaListPage(item);
			break;
		case ItemType.GachaTicket:
			PrepareGachaTicketPage(item);
			break;
		case ItemType.UnlockStoryItem:
			PrepareStoryPage();
			break;
		case ItemType.RegaliaCompositeMaterial:
			PrepareRegaliaListPage(RegaliaListPage.ListCategory.Composite);
			break;
		case ItemType.RegaliaEvolutionMaterial:
			PrepareRegaliaListPage(RegaliaListPage.ListCategory.Evolution);
			break;
		}
	}

	private void PrepareUnlockQuestPage()
	{
		// The page being left is pushed for back navigation before it is torn down; the new prefab
		// is placed under L2Object with zero anchor offsets, unlike the unit list pages' 193 and
		// -193.
		Page.stack.Push(Page.current);
		Page.current.Teardown();
		Page.Anchor anchor = new Page.Anchor(0, 0, 0, 0);
		UnityEngine.Transform pageTransform = Page.PreparePrefab("Quest/Prefabs", "UnlockQuestAreaSelect", Page.manager.L2Object, anchor, false);
		UnlockQuestAreaSelectPage page = pageTransform.GetComponent<UnlockQuestAreaSelectPage>();
		page.Prepare();
	}

	private void PrepareListPage(UnitListPage.Action action)
	{
		Page.stack.Push(Page.current);
		Page.current.Teardown();
		Page.Anchor anchor = new Page.Anchor(0, 193, 0, -193);
		UnityEngine.Transform pageTransform = Page.PreparePrefab("Units/Prefabs", "UnitList", Page.manager.L2Object, anchor, false);
		UnitListPage page = pageTransform.GetComponent<UnitListPage>();
		// A null item opens the list in the given action mode without tying it to a specific item.
		page.Prepare(action, (Item)null);
	}

	private void PrepareRegaliaListPage(RegaliaListPage.ListCategory category)
	{
		Page.stack.Push(Page.current);
		Page.current.Teardown();
		RegaliaListPage.Show(category);
	}

	private void PrepareAwakeListPage(Item item)
	{
		// The page switch waits for all units to be fetched so FilterUnitList sees the full unit
		// set; if no unit qualifies, the current page stays and only a popup is shown.
		FetchUnits().Done(() =>
		{
			// The cast assumes items of type UnitExceedLimitItem are that subclass; any other
			// instance throws InvalidCastException.
			UnitExceedLimitItem exceedLimitItem = (UnitExceedLimitItem)item;
			bool hasTarget = exceedLimitItem.FilterUnitList().Count > 0;
			if (hasTarget)
			{
				Page.stack.Push(Page.current);
				Page.current.Teardown();
				Page.Anchor anchor = new Page.Anchor(0, 193, 0, -193);
				UnityEngine.Transform pageTransform = Page.PreparePrefab("Units/Prefabs", "UnitList", Page.manager.L2Object, anchor, false);
				UnitListPage page = pageTransform.GetComponent<UnitListPage>();
				page.PrepareAwakeMode(exceedLimitItem);
			}
			else
			{
				string message = "選択した覚醒の書を使用可能なユニットを所持していません";
				Popup.Instance.Message(message);
			}
		});
	}

	private Promises.Promise FetchUnits()
	{
		return SingletonMonoBehaviour<UserService>.Instance.FetchAllUnits();
	}

	private void PrepareUnlockRegaliaListPage(Item item)
	{
		RegaliaUnlockItem useItem = (RegaliaUnlockItem)item;
		// Uses the cached UnitMap without fetching; a target exists if any owned unit has the same
		// RarityId as the item.
		bool hasTarget = UniLinq.Enumerable.Any<Unit>(SingletonMonoBehaviour<UserService>.Instance.UnitMap.Values, (Unit _unit) => _unit.RarityId == useItem.RarityId);
		if (hasTarget)
		{
			Page.stack.Push(Page.current);
			Page.current.Teardown();
			Page.Anchor anchor = new Page.Anchor(0, 193, 0, -193);
			UnityEngine.Transform pageTransform = Page.PreparePrefab("Units/Prefabs", "UnitList", Page.manager.L2Object, anchor, false);
			UnitListPage page = pageTransform.GetComponent<UnitListPage>();
			page.PrepareUnlockRegaliaMode(useItem);
		}
		else
		{
			string message = "使用可能なユニットを所持していません";
			Popup.Instance.Message(message);
		}
	}

	private void PrepareGachaTicketPage(Item item)
	{
		Page.stack.Push(Page.current);
		Page.current.Teardown();
		GachaTicket ticket = (GachaTicket)item;
		CallTicketPage page = CallTicketPage.ShowCallTicketPage();
		page.Prepare(ticket.GachaId, -1);
	}

	private void PrepareStoryPage()
	{
		Page.stack.Push(Page.current);
		Page.current.Teardown();
		Page.Anchor anchor = new Page.Anchor(0, 193, 0, -193);
		UnityEngine.Transform pageTransform = Page.PreparePrefab("OtherMenu/Prefabs/Story", "StoryLog", Page.manager.L2Object, anchor, false);
		pageTransform.GetComponent<ArchivedStoryPage>().Prepare();
	}

	private void UsePlayerItem(Item item)
	{
		API.UsePlayerItemRequest request = new API.UsePlayerItemRequest();
		request.PlayerItemId = item.Id;
		API.Requester.StartWith(request).Done((API.Response res) =>
		{
			API.UsePlayerItemResponse response = (API.UsePlayerItemResponse)res;
			// Server updates are applied before the message reads Player.Stamina, so it pairs the
			// pre-use BeforeStamina with the new value, for example 10 → 60.
			SingletonMonoBehaviour<UserService>.Instance.UpdateFromResponse(response.Updates);
			string message = string.Format("APを回復しました。\n\n{0} → {1}", response.BeforeStamina, SingletonMonoBehaviour<UserService>.Instance.Player.Stamina);
			Popup.Instance.Message(message);
			// The fresh count comes from the updated ItemList; First throws if no matching player
			// item is left in it.
			Item updatedItem = UniLinq.Enumerable.First<Item>(SingletonMonoBehaviour<UserService>.Instance.ItemList, (Item _item) => _item.ItemType == ItemType.PlayerItem && _item.Id == item.Id);
			if (updatedItem.Count <= 0)
			{
				// The entry removes itself at zero count; afterUse still runs below in the same
				// callback.
				UnityEngine.Object.DestroyImmediate(gameObject);
			}
			else
			{
				Prepare(updatedItem);
			}
			if (afterUse != null)
			{
				afterUse();
			}
		});
	}
}
