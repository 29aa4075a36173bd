/*
 * List row for one guild battle bonus. Prepare fills the name-and-count label and an item icon
 * built from the bonus's type, master id and params.
 */
using UnityEngine;

public class GuildBattleRewardListItem : MonoBehaviour {
	/* Private fields */
	private GuildBattleBonusData bonusData;

	public void Prepare(GuildBattleBonusData guildBattleBonusData) {
		bonusData = guildBattleBonusData;

		transform.Find ("label").GetComponent<UILabel>().text = string.Format("{0} x {1}", bonusData.Name, bonusData.Count.NumberWithDelimiter());

		// Prepare Item Icon
		var iconObj = transform.FindComponent<PrefabAnchor>("ItemIcon");
		var itemIconPart = iconObj.GetInstance<ItemIconPart>();

		itemIconPart.Prepare((ItemType)bonusData.ItemTypeId, bonusData.ChildMasterId, bonusData.Params);
	}
	/// <summary>
	/// Hides the row's divider line; the rank item calls this for its last row.
	/// </summary>
	public void DeleteUnderLine () {
		transform.Find ("line").gameObject.SetActive (false);
	}
}
