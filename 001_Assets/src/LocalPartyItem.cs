/*
 * Drives the local player's panel in a multiplayer room: a carousel of party rows built from the
 * room model's PartyMap, the name tinted by join order, a leader-skill label and a ready marker.
 * Prepare fills the name, creates or reuses one RoomPartyListItem per party id in ascending key
 * order, hands the rows to the item list manager, then centers the carousel on the current party
 * and hooks swipes so each newly centered row becomes the room's local party. Teardown empties the
 * map and destroys the rows so a later Prepare starts fresh.
 */
using System.Collections.Generic;
using UniLinq;
using UnityEngine;

public class LocalPartyItem : MultiRoomController
{
	[SerializeField]
	private UILoopableCarousel loopableCarousel;

	[SerializeField]
	private UILabel userNameLabel;

	[SerializeField]
	private UILabel leaderSkillLabel;

	[SerializeField]
	private GameObject readyObject;

	[SerializeField]
	private GameObject roomPartyListItemPrefab;

	[SerializeField]
	private GameObject listArrow;

	[SerializeField]
	private ItemListManager itemListManager;

	[SerializeField]
	private PlayerTitleItem playerTitleItem;

	/// <summary>
	/// Keyed by party id; FindOrCreateRoomPartyListItem reuses entries, so a repeated Prepare
	/// without Teardown updates existing rows rather than adding duplicates.
	/// </summary>
	private Dictionary<int, RoomPartyListItem> roomPartyListItemMap = new Dictionary<int, RoomPartyListItem>();

	public Dictionary<int, Party> PartyMap
	{
		get
		{
			return base.RoomModel.PartyMap;
		}
	}

	private List<RoomPartyListItem> RoomPartyListItems
	{
		get
		{
			return Enumerable.ToList(roomPartyListItemMap.Values);
		}
	}

	/// <summary>
	/// Falls back to the user's saved party id when the carousel has no centered item, which gives
	/// PrepareCarousel its starting row.
	/// </summary>
	private int CurrentPartyId
	{
		get
		{
			if ((bool)loopableCarousel.CurrentItem)
			{
				return loopableCarousel.CurrentItem.GetComponent<RoomPartyListItem>().PartyId;
			}
			return SingletonMonoBehaviour<UserService>.Instance.Player.PartyId;
		}
	}

	public RoomPartyListItem CurrentPartyItem
	{
		get
		{
			return loopableCarousel.CurrentItem.GetComponent<RoomPartyListItem>();
		}
	}

	public void Prepare(int playerOrderIndex)
	{
		userNameLabel.text = string.Format("あなた: {0}", SingletonMonoBehaviour<UserService>.Instance.Player.Name);
		UnityEngine.Color[] array = global::RoomModel.PlayerColorGradients(playerOrderIndex);
		userNameLabel.gradientTop = array[0];
		userNameLabel.gradientBottom = array[1];
		leaderSkillLabel.text = string.Empty;
		readyObject.SetActive(false);
		PreparePartyList();
		PrepareCarousel();
	}

	private void PreparePartyList()
	{
		foreach (KeyValuePair<int, Party> item in Enumerable.OrderBy(PartyMap, (KeyValuePair<int, Party> kvp) => kvp.Key))
		{
			int key = item.Key;
			Party value = item.Value;
			RoomPartyListItem roomPartyListItem = FindOrCreateRoomPartyListItem(key);
			roomPartyListItem.Prepare(key, value);
		}
		itemListManager.Initialize(Enumerable.Select(roomPartyListItemMap.Values, (RoomPartyListItem i) => i.gameObject));
	}

	private void PrepareCarousel()
	{
		// The dictionary indexer throws KeyNotFoundException if the current party id is not among
		// PartyMap's keys.
		RoomPartyListItem roomPartyListItem = roomPartyListItemMap[CurrentPartyId];
		loopableCarousel.CenterOnImmediately(roomPartyListItem.gameObject);
		// Each change of centered row plays the swipe sound and stores that row's party id as the
		// room's local party; the handler is assigned, so each Prepare replaces the previous one.
		loopableCarousel.onCurrentItemChanged = delegate(GameObject item)
		{
			SoundEffect.PlaySE(SingletonMonoBehaviour<AudioService>.Instance, SoundEffect.Key.SwipeNormal);
			RoomModel.SetLocalParty(item.GetComponent<RoomPartyListItem>().PartyId);
		};
	}

	private RoomPartyListItem FindOrCreateRoomPartyListItem(int partyId)
	{
		if (!roomPartyListItemMap.ContainsKey(partyId))
		{
			GameObject gameObject = NGUITools.AddChild(((Component)loopableCarousel).gameObject, roomPartyListItemPrefab);
			RoomPartyListItem value = gameObject.GetComponent<RoomPartyListItem>();
			roomPartyListItemMap.Add(partyId, value);
		}
		return roomPartyListItemMap[partyId];
	}

	/// <summary>
	/// Recolors the name for a new join order without rebuilding rows; the player title is set only
	/// here, not in Prepare.
	/// </summary>
	public void SetPlayer(int playerOrderIndex)
	{
		UnityEngine.Color[] array = global::RoomModel.PlayerColorGradients(playerOrderIndex);
		userNameLabel.gradientTop = array[0];
		userNameLabel.gradientBottom = array[1];
		playerTitleItem.Prepare(SingletonMonoBehaviour<UserService>.Instance.Player.Degree);
	}

	public void ResetSelected()
	{
		// Clears icon slots 0 to MAX_ICON - 1 on every row, not only the centered one.
		EnumerableExtensions.ForEachWithIndex(RoomPartyListItems, delegate(RoomPartyListItem partyItem, int index)
		{
			for (int i = 0; i < RoomPartyListItem.MAX_ICON; i++)
			{
				partyItem.SetSelected(i, false);
			}
		});
	}

	public void SetSelected(string[] selectedUnitIds)
	{
		// Marks only the centered row, read straight from the carousel's current item.
		CurrentPartyItem.SetSelected(selectedUnitIds);
	}

	public void ApplySelected()
	{
		SetSelected(RoomModel.SelectedUnitIds);
	}

	public void SetLeaderSkill(string leaderSkillText)
	{
		leaderSkillLabel.text = leaderSkillText;
	}

	public void Teardown()
	{
		// The map is cleared before destroying so the next Prepare creates new rows;
		// GetComponentsInChildren finds every row under this object, including any not in the map,
		// and Object.Destroy removes them at the end of the frame.
		itemListManager.Clear();
		roomPartyListItemMap.Clear();
		RoomPartyListItem[] componentsInChildren = ((Component)base.transform).GetComponentsInChildren<RoomPartyListItem>();
		foreach (RoomPartyListItem roomPartyListItem in componentsInChildren)
		{
			Object.Destroy(((Component)roomPartyListItem).gameObject);
		}
		leaderSkillLabel.text = string.Empty;
	}

	public void SetReady(bool isReady)
	{
		// The ready marker and the list arrow are always shown opposite to each other.
		readyObject.SetActive(isReady);
		listArrow.SetActive(!isReady);
	}
}
