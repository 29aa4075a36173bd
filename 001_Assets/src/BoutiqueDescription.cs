/*
 * Fills the detail panel for one item trade: name, description, icon, how many the player owns,
 * end date, remaining trade count and up to two trade buttons. PrepareCache looks up the labels
 * first, and Prepare supplies the observer that button clicks report to. UpdateParameter then
 * redraws everything for the selected trade, calling SetButton once for the primary cost and once
 * for the secondary cost.
 */
using System.Text;
using UnityEngine;

public class BoutiqueDescription : MonoBehaviour
{
	UILabel titleText;
	UILabel limitText;
	UILabel periodText;
	UILabel detailText;
	UILabel dateText;

	UI2DSprite iconSprite;

	Transform medal1;
	Transform medal2;

	IBoutiqueDescriptionObserver observer;

	public void Prepare(IBoutiqueDescriptionObserver observer)
	{
		this.observer = observer;
	}

	public void PrepareCache()
	{
		titleText   = transform.Find("TitleLabel").GetComponent<UILabel>();
		limitText   = transform.Find("LimitedText").GetComponent<UILabel>();
		periodText  = transform.Find("PeriodText").GetComponent<UILabel>();
		detailText  = transform.Find("DetailLabel").GetComponent<UILabel>();
		dateText    = transform.Find("DateLabel").GetComponent<UILabel>();
		iconSprite  = transform.Find("IconBG/Sprite").GetComponent<UI2DSprite>();

		medal1  = transform.Find("Medal1");
		medal2  = transform.Find("Medal2");
	}

	public void UpdateParameter(ItemTrade itemTrade)
	{
		titleText.text = itemTrade.Name;
		detailText.text = Item.GetDescription(ItemType.DressupItem, itemTrade.Item.ChildMasterId);

		int itemSeqId = Item.GetSeqId(ItemType.DressupItem, itemTrade.Item.ChildMasterId);
		// Items absent from the player's item map count as zero owned.
		int itemHaveCount = 0;
		if (SingletonMonoBehaviour<UserService>.Instance.ItemMap.ContainsKey(itemSeqId))
		{
			itemHaveCount = SingletonMonoBehaviour<UserService>.Instance.ItemMap[itemSeqId].Count;
		}
		dateText.text = string.Format("所持数×{0}", itemHaveCount);

		iconSprite.sprite2D = Item.FindSprite(ItemType.DressupItem, itemTrade.Item.ChildMasterId, null);

		// The end date shows only while it is still in the future by server time.
		if (itemTrade.EndAt > TimeTools.NowServerTime)
		{
			var text = new StringBuilder();
			text.Append(itemTrade.EndAt.ToString($"{TimeTools.DATETIME_FORMAT}まで"));
			periodText.gameObject.SetActive(true);
			periodText.text = text.ToString();
		}
		else
		{
			periodText.gameObject.SetActive(false);
		}

		// A negative limit hides the remaining-count text; SetButton treats -1 as unlimited.
		if (itemTrade.TradeLimitCount >= 0)
		{
			var text = new StringBuilder();
			text.Append("あと").Append(itemTrade.TradeLimitCount).Append("回交換可能");
			limitText.gameObject.SetActive(true);
			limitText.text = text.ToString();
		}
		else
		{
			limitText.gameObject.SetActive(false);
		}

		//top 
		this.SetButton(this.medal1, itemTrade, true);
		//bottom
		this.SetButton(this.medal2, itemTrade, false);
	}

	void SetButton(Transform buttonTransform, ItemTrade itemTrade, bool isPrimary)
	{
		// Trading is allowed when the limit is -1 or still above zero. A limit of 0 disables the
		// button even though its text shows zero remaining.
		bool isEnabled = (itemTrade.TradeLimitCount == -1 || itemTrade.TradeLimitCount > 0);
		API.ItemMasterResponse tradeItemMaster = itemTrade.PrimaryTradeItem;
		int count = itemTrade.PrimaryTradeItemCount;
		if (!isPrimary)
		{
			tradeItemMaster = itemTrade.SecondaryTradeItem;
			count = itemTrade.SecondaryTradeItemCount;
		}

		// A trade without this cost item hides its whole button.
		if (tradeItemMaster == null)
		{
			buttonTransform.gameObject.SetActive(false);
			return ;
		}
		else
		{
			buttonTransform.gameObject.SetActive(true);
		}

		var usedMedalCountText  = buttonTransform.Find("Primary/Label").GetComponent<UILabel>();
		var usedMedalCountLabel = buttonTransform.Find("Cost").GetComponent<UILabel>();
		var iconSprite          = buttonTransform.Find("Icon").GetComponent<UISprite>();
		var button              = buttonTransform.Find("Primary").GetComponent<UIButton>();

		// The cost text joins the item name, the amount and the suffix for the item's type.
		usedMedalCountLabel.text = string.Format("{0}{1}{2}", tradeItemMaster.Name, count,
			Item.TypeSuffixMap[(ItemType)tradeItemMaster.TypeId]);
		usedMedalCountText.text = string.Format("{0}で交換する", tradeItemMaster.Name);

		UIButtonExtensions.SetOnClick(button, () => {
			observer.OnTradeClick(itemTrade, isPrimary);
		});

		// The button is also disabled when the player holds fewer of the cost item than needed,
		// for example 3 held against a cost of 5.
		bool isNotEnoughItem = (SingletonMonoBehaviour<UserService>.Instance.GetItemCount(
			(ItemType)tradeItemMaster.TypeId, tradeItemMaster.ChildMasterId) < count);
		button.isEnabled = isEnabled && !isNotEnoughItem;

		iconSprite.spriteName = Item.GetMedalIconSpriteName(tradeItemMaster.Id);
	}
}
