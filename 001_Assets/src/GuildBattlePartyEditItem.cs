/*
 * Fills one guild-party card: six unit slots, the leader skill and a support skill taken from slot
 * 5. The overlay covers the card whenever the user's guild is not in guild-battle edit state. In
 * that state, no click handlers are attached. When editing is allowed, the card button starts a
 * whole-party edit and each slot button starts a single-unit edit. Both work by writing shared
 * static fields on PartyEditPage and ChangeablePage before they switch to the unit list page.
 * ShowMotion and HideMotion toggle the character objects of all six slots together.
 */
using UnityEngine;

public class GuildBattlePartyEditItem : MonoBehaviour
{
	private Transform overlay;

	public Transform Overlay
	{
		get
		{
			if (overlay == null)
			{
				overlay = base.transform.Find("OverlayPanel");
			}
			return overlay;
		}
	}

	/// <summary>
	/// Expects party.Units to hold at least six entries, indexed 0 to 5, with matching Unit/0 to
	/// Unit/5 children. partyId is not displayed; it is only captured for the edit click.
	/// </summary>
	public void Prepare(int partyId, Party party)
	{
		UILabel component = base.transform.Find("PartyNumber").GetComponent<UILabel>();
		component.text = "ギルドパーティ";
		for (int i = 0; i < 6; i++)
		{
			Unit unit = party.Units[i];
			Transform unitTransform = base.transform.Find($"Unit/{i}");
			PrepareUnit(i, unit, unitTransform, party);
			// Hides each slot's overlay as the slot is filled; callers can turn single slots back
			// on through SetOverlayActive.
			SetOverlayActive(i, isActive: false);
		}
		API.LeaderSkillResponse leaderSkillResponse = party.Leader.Master.LeaderSkillResponse;
		UILabel component2 = base.transform.Find("LeaderSkill/LeaderSkillName/SkillName").GetComponent<UILabel>();
		UILabel component3 = base.transform.Find("LeaderSkill/SkillDetail").GetComponent<UILabel>();
		component2.text = leaderSkillResponse.Name;
		component3.text = leaderSkillResponse.Description;
		UILabel component4 = base.transform.Find("SupportSkill/SupportSkillName/SkillName").GetComponent<UILabel>();
		UILabel component5 = base.transform.Find("SupportSkill/SkillDetail").GetComponent<UILabel>();
		// Slot 5 supplies the support skill. When it holds a dummy unit, both labels are blanked
		// so text from an earlier Prepare does not remain.
		if (!party.Units[5].IsDummy)
		{
			API.LeaderSkillResponse leaderSkillResponse2 = party.Units[5].Master.LeaderSkillResponse;
			component4.text = leaderSkillResponse2.Name;
			component5.text = leaderSkillResponse2.Description;
		}
		else
		{
			component4.text = string.Empty;
			component5.text = string.Empty;
		}
		// The same edit flag decides both the overlay (shown when editing is off) and whether
		// click handlers are attached.
		PrepareOverlay(!SingletonMonoBehaviour<UserService>.Instance.Guild.IsGuildBattleEdit);
		if (SingletonMonoBehaviour<UserService>.Instance.Guild.IsGuildBattleEdit)
		{
			UIButton component6 = base.transform.Find("Button").GetComponent<UIButton>();
			component6.SetOnClick(delegate
			{
				OnPartyEditButtonClick(partyId, party);
			});
			component6.GetComponent<SoundEffectComponent>().AddMissingEvent();
		}
	}

	public void OnPartyEditButtonClick(int partyId, Party party)
	{
		// Sets up a MULTIPLE-mode edit for the whole party, with willSave cleared. The party id
		// and party object are recorded on the shared static change state before the page switch.
		PartyEditPage.willSave = false;
		PartyEditPage.editMode = PartyEditPage.EditMode.MULTIPLE;
		ChangeablePage.multiplePartyChange.partyId = partyId;
		ChangeablePage.multiplePartyChange.editingParty = party;
		ChangeablePage.ChangeEditListPageByAction(UnitListPage.Action.GUILD_BATTLE_PARTY_EDIT);
	}

	public void ShowMotion()
	{
		SetActiveMotion(isShow: true);
	}

	public void HideMotion()
	{
		SetActiveMotion(isShow: false);
	}

	public void SetOverlayActive(int partyUnitIndex, bool isActive)
	{
		// A missing slot is ignored, but a slot without an Overlay child would throw.
		Transform transform = base.transform.Find($"Unit/{partyUnitIndex}");
		if (transform != null)
		{
			Transform transform2 = transform.Find("Overlay");
			GameObject gameObject = transform2.gameObject;
			gameObject.SetActive(isActive);
		}
	}

	private void SetActiveMotion(bool isShow)
	{
		for (int i = 0; i < 6; i++)
		{
			string path = $"Unit/{i}/Character";
			GameObject gameObject = base.transform.Find(path).gameObject;
			gameObject.SetActive(isShow);
		}
	}

	private void PrepareUnit(int index, Unit unit, Transform unitTransform, Party party)
	{
		UISprite component = unitTransform.Find("Status/Attribute").GetComponent<UISprite>();
		UILabel component2 = unitTransform.Find("Status/Lv").GetComponent<UILabel>();
		UILabel component3 = unitTransform.Find("Status/HPNumber").GetComponent<UILabel>();
		UILabel component4 = unitTransform.Find("Status/AttackNumber").GetComponent<UILabel>();
		UILabel component5 = unitTransform.Find("Status/SpeedNumber").GetComponent<UILabel>();
		UISprite component6 = unitTransform.Find("Status/Realm").GetComponent<UISprite>();
		UISprite component7 = unitTransform.Find("Status/Type").GetComponent<UISprite>();
		UILabel component8 = unitTransform.Find("Status/Awake").GetComponent<UILabel>();
		component.spriteName = unit.Attr.SpriteName;
		component2.text = unit.Level.ToString();
		component3.text = unit.MyPageHp.ToString();
		component4.text = unit.MyPageAttack.ToString();
		component5.text = unit.MyPageSpeed.ToString();
		component6.spriteName = ((!unit.IsDummy) ? unit.RealmSpriteName : string.Empty);
		component7.spriteName = ((!unit.IsDummy) ? unit.JobTypeSpriteName : string.Empty);
		Unit.SetAwakeLabel(unit, component8);
		// Exactly one rarity marker, Rare/1 to Rare/6, is turned on, and it is the one that
		// matches RarityId. For example, RarityId 4 shows only Rare/4. A dummy unit, or a RarityId
		// outside 1 to 6, leaves all six off.
		for (int i = 1; i <= 6; i++)
		{
			string path = $"Rare/{i}";
			GameObject gameObject = unitTransform.Find(path).gameObject;
			if (unit.IsDummy)
			{
				gameObject.SetActive(value: false);
			}
			else
			{
				gameObject.SetActive(i == unit.RarityId);
			}
		}
		GameObject gameObject2 = unitTransform.Find("Empty").gameObject;
		// The motion object is created or reused even for a dummy unit and is then hidden, while
		// the Empty placeholder is shown instead.
		GameObject gameObject3 = CreateMotionObject(unit, unitTransform);
		if (unit.IsDummy)
		{
			gameObject2.SetActive(value: true);
			gameObject3.SetActive(value: false);
		}
		else
		{
			gameObject2.SetActive(value: false);
			gameObject3.SetActive(value: true);
			UIActor component9 = gameObject3.GetComponent<UIActor>();
			// Prepare runs on every fill, so a reused actor is re-pointed at the current unit.
			component9.Prepare(unit);
			component9.Animation.MyPageIdle();
		}
		if (!SingletonMonoBehaviour<UserService>.Instance.Guild.IsGuildBattleEdit)
		{
			return;
		}
		UIButton component10 = unitTransform.GetComponent<UIButton>();
		component10.SetOnClick(delegate
		{
			PartyEditPage.willSave = false;
			// SINGLE mode records the slot index, the id of the unit being replaced, and whether
			// the slot is the leader slot (index 0). The slot edit and the whole-party edit share
			// the same unit list action.
			PartyEditPage.editMode = PartyEditPage.EditMode.SINGLE;
			ChangeablePage.singlePartyChange.partyIndex = index;
			ChangeablePage.singlePartyChange.beforeUnitId = unit.Id;
			ChangeablePage.singlePartyChange.isLeaderUnit = (index == 0);
			ChangeablePage.singlePartyChange.editingParty = party;
			ChangeablePage.ChangeEditListPageByAction(UnitListPage.Action.GUILD_BATTLE_PARTY_EDIT);
		});
		component10.gameObject.GetComponent<SoundEffectComponent>().AddMissingEvent();
		if (!unit.IsDummy)
		{
			// AddMissingComponent reuses an existing LongTapDetailComponent, so repeated Prepare
			// calls do not stack components. Dummy slots get no long-tap detail.
			LongTapDetailComponent longTapDetailComponent = NGUITools.AddMissingComponent<LongTapDetailComponent>(component10.gameObject);
			longTapDetailComponent.Prepare(unit, zoomEnabled: true);
		}
	}

	private GameObject CreateMotionObject(Unit unit, Transform unitTransform)
	{
		Transform transform = unitTransform.Find("Character");
		Transform transform2 = transform.Find("UnitMotion");
		// When a UnitMotion child already exists under Character, it is returned unchanged.
		// Otherwise a new actor is created under Character at 0.6 scale and raised 15 units.
		if (transform2 != null)
		{
			return transform2.gameObject;
		}
		UIActor uIActor = UIActorService.Instance.Create(unit, transform.gameObject);
		uIActor.ContainerScale = new Vector3(0.6f, 0.6f, 0.6f);
		uIActor.ContainerPosition = new Vector3(0f, 15f, 0f);
		return uIActor.gameObject;
	}

	/// <summary>
	/// Returns the smaller of the party's average level and the given level. For example, an
	/// average of 40 with an original of 55 gives 40, and an average of 60 with an original of 55
	/// gives 55.
	/// </summary>
	private int CompanionUnitLevel(int originalLevel, Party party)
	{
		int averageLevel = party.AverageLevel;
		if (averageLevel < originalLevel)
		{
			return averageLevel;
		}
		return originalLevel;
	}

	public void PrepareOverlay(bool view)
	{
		Overlay.gameObject.SetActive(view);
	}
}
