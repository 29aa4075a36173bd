using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// メニューから開くスキル一覧. パーティのユニットごとに SkillDialogItem を並べる.
/// </summary>
public class SkillDialogPresenter : MonoBehaviour
{
	[SerializeField]
	List<SkillDialogItem> itemList = new List<SkillDialogItem>();

	public void RegisterParty(BattleParty party)
	{
		for (int i = 0; i < itemList.Count; i++) {
			var item = itemList[i];
			if (item == null) {
				continue;
			}
			if (i < party.Count) {
				var unit = party.Units[i];
				item.Prepare(unit, party.LeaderUnits.Contains(unit));
			} else {
				item.gameObject.SetActive(false);
			}
		}
	}
}
