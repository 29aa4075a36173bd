/*
 * Shows one party as a row of unit icons that the player taps to pick units for a multiplayer
 * room. Prepare binds the party to child objects named by slot index and gives each slot a
 * UnitIcon. Each icon shares the RoomModel and adds or removes its unit from that model's
 * selection on click. The SetSelected overloads repaint icons from outside, either by slot or from
 * a list of selected unit ids.
 */
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

public class RoomPartyListItem : MultiRoomController
{
	private static readonly Color DEFAULT = Color.white;
	private static readonly Color SELECTED = new Color(0.4f, 0.4f, 0.4f);
	public static readonly string EMPTY_ICON_PATH = "Units/Icon/Empty";

	public static readonly int MAX_ICON = 5;

	public int PartyId { get; private set; }
	public Party Party { get; private set; }
	public List<UnitIcon> UnitIconList { get; private set; }

	public void Prepare(int partyId, Party party)
	{
		PartyId = partyId;
		Party = party;
		PrepareParty();
	}

	private void PrepareParty()
	{
		// Slot k uses the child named k, so children "0" through SELF_MEMBERS_MAX-1 must exist,
		// and Party.Units must hold at least that many entries.
		UnitIconList = new List<UnitIcon>(global::Party.SELF_MEMBERS_MAX);
		for (int k = 0; k < global::Party.SELF_MEMBERS_MAX; k++)
		{
			Unit unit = Party.Units[k];
			GameObject obj = transform.FindGameObject(k.ToString());
			UnitIcon icon = obj.AddMissingComponent<UnitIcon>();
			// Prepare comes first so the icon has its model and index before SetUnit wires the
			// click handler.
			icon.Prepare(RoomModel, k);
			icon.SetUnit(unit);
			UnitIconList.Add(icon);
		}
	}

	public void SetSelected(int index, bool isSelected)
	{
		// An index outside the list gives null, so the call does nothing.
		UnitIcon icon = UnitIconList.ElementAtOrDefault(index);
		if (icon == null) return;
		icon.SetSelected(isSelected);
	}

	public void SetSelected(string[] selectedUnitIds)
	{
		foreach (UnitIcon icon in UnitIconList)
		{
			// Empty slots are skipped and keep their look.
			if (icon.Unit.IsDummy) continue;
			bool isSelected = selectedUnitIds.Contains(icon.Unit.Id);
			icon.SetSelected(isSelected);
		}
	}

	public class UnitIcon : MonoBehaviour
	{
		[SerializeField] public UI2DSprite iconSprite;
		[SerializeField] public UILabel levelLabel;
		[SerializeField] public UIButton selectButton;
		[SerializeField] public GameObject selectedObject;
		[SerializeField] public GameObject emptyObject;
		public RoomModel RoomModel { get; private set; }
		public int PartyIndex { get; private set; }
		public Unit Unit { get; private set; }
		private System.IDisposable clickSubscription;

		private void Awake()
		{
			iconSprite = transform.FindComponent<UI2DSprite>("Icon");
			levelLabel = transform.FindComponent<UILabel>("Lv");
			selectButton = transform.GetComponent<UIButton>();
			selectedObject = transform.FindGameObject("Label");
			emptyObject = transform.FindGameObject("Empty");
		}

		public void Prepare(RoomModel model, int index)
		{
			RoomModel = model;
			PartyIndex = index;
			Unit = DummyUnit.SharedUnit;
		}

		public void SetUnit(Unit unit)
		{
			Unit = unit;
			// The old click subscription is disposed so that repeated SetUnit calls never stack
			// handlers on the same button.
			if (clickSubscription != null) clickSubscription.Dispose();
			clickSubscription = null;
			string iconPath = unit.IsDummy ? EMPTY_ICON_PATH : unit.IconPath;
			iconSprite.sprite2D = ResourceService.Instance.LoadSprite(iconPath);
			levelLabel.text = unit.LevelText;
			selectedObject.SetActive(false);
			if (unit.IsDummy)
			{
				// 空
				emptyObject.SetActive(true);
				selectButton.isEnabled = false;
			}
			else
			{
				// ユニットあり
				emptyObject.SetActive(false);
				selectButton.isEnabled = true;
				clickSubscription = selectButton.OnClickAsObservable().Subscribe(_ =>
				{
					// もうストップ
					if (!RoomModel.IsHost && RoomModel.IsReady) return;
					// Tapping a selected unit deselects it; otherwise the unit is added only while
					// the selection is below MaxUnitCount, so taps are ignored once the selection
					// is full.
					if (RoomModel.SelectedUnitIds.Contains(Unit.Id))
					{
						SetSelected(false);
						RoomModel.RemoveUnit(unit);
					}
					else if (RoomModel.SelectedUnitIds.Length < RoomModel.MaxUnitCount)
					{
						SetSelected(true);
						RoomModel.AddUnit(Unit);
					}
				});
			}
		}

		public void SetSelected(bool isSelected)
		{
			// Dummy or missing units keep their empty look; selected icons are darkened with the
			// SELECTED tint.
			if (Unit == null || Unit.IsDummy) return;
			iconSprite.color = isSelected ? SELECTED : DEFAULT;
			selectedObject.SetActive(isSelected);
		}
	}
}
