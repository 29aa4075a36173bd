/*
 * One reward rank block. Prepare sets its title, creates one GuildBattleRewardListItem per bonus
 * under Reward, and resizes itself and its background to fit the bonus count.
 * GuildBattleRewardListPage reads ObjectSize to stack these blocks.
 */
using UnityEngine;
using System;

public class GuildBattleRewardListRankItem : MonoBehaviour {
	public static readonly float OBJECT_SPACE = 5f;
	private static readonly int STANDARD_ITEM_COUNT = 3;
	private static readonly int STANDARD_ITEM_POSITION_Y = -125;
	private static readonly int BONUS_ITEM_HEIGHT = 80;

	/* Private fields */
	private bool isActive = false;
	private GuildBattleBonusRank bonusRank;
	private Transform reward;
	private Vector3 objectSize = default(Vector3);
	private GameObject guildBattleItemListItemPrefab;

	/* Public Properties */
	public Transform Reward {
		get {
			if (reward == null) {
				reward = this.transform.Find("Reward");
			}
			return reward;
		}
	}
	public Vector3 ObjectSize {
		get {
			// A zero vector counts as unset and is replaced by the 640 by 320 default.
			if (objectSize.Equals(new Vector3())) {
				objectSize = new Vector3(640, 320, 0);
			}
			return objectSize;
		}
		private set {
			objectSize = value;
		}
	}

	public void Prepare(GuildBattleBonusRank guildBattleBonusRank) {
		bonusRank = guildBattleBonusRank;
		isActive = true;

		Reward.Find("Title").GetComponent<UILabel>().text = bonusRank.Title;

		// Create bonus list item.
		foreach (var bonus in bonusRank.Bonuses) {
			var index = bonusRank.Bonuses.IndexOf(bonus);
			var bonusItem = PrepareBonusItem(index);
			
			bonusItem.Prepare (bonus);
			if (index == bonusRank.Bonuses.Count-1) {
				bonusItem.DeleteUnderLine();
			}
		}

		// Height is sized around three bonuses. With 2 bonuses, standardHeight = (3 - 2) * 80 =
		// 80, so the height is 320 - 80 = 240 and the background is 66 + 160 + 15 = 241. With 5
		// bonuses, the height grows to 480.
		int standardHeight = (STANDARD_ITEM_COUNT - bonusRank.Bonuses.Count) * BONUS_ITEM_HEIGHT;
		ObjectSize = new Vector3(ObjectSize.x, ObjectSize.y - standardHeight, ObjectSize.z);
		Reward.Find("Background").GetComponent<UIWidget>().height = 66 + (bonusRank.Bonuses.Count * BONUS_ITEM_HEIGHT) + 15;
		this.GetComponent<UIWidget> ().height = (int)ObjectSize.y;
	}

	public void Teardown() {
		isActive = false;
	}

	private GameObject GuildBattleItemListItemPrefab {
		get {
			if (guildBattleItemListItemPrefab == null) {
				guildBattleItemListItemPrefab = Resources.Load<GameObject>("Realm/Prefabs/GuildBattleRewardListItem");
			}
			return guildBattleItemListItemPrefab;
		}
	}

	private GuildBattleRewardListItem PrepareBonusItem(int index) {
		var listItemObj = GameObjectUtil.CreateGameObject(GuildBattleItemListItemPrefab, Reward.gameObject);
		// Row y is -125 minus 80 per index: index 0 sits at -125 and index 2 at -285.
		listItemObj.transform.localPosition = new Vector3(0f, STANDARD_ITEM_POSITION_Y - (BONUS_ITEM_HEIGHT * index), 0f);
		return listItemObj.GetComponent<GuildBattleRewardListItem>();
	}
}
