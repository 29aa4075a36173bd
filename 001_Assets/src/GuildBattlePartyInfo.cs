/*
 * Fills the party panel from GuildBattle singleton data: one item per party slot up to PARTY_MAX,
 * the leader and support skill texts, and the equipped guild ability or an inactive placeholder.
 * UpdateViewOnce first caches the party in PartyData, which the unit helpers below read, so it
 * must run before them; Prepare just calls it. Slots past the end of the unit list, or holding
 * dummy units, count as empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using UniRx;

public class GuildBattlePartyInfo : MonoBehaviour
{
	#region フィールド

	[SerializeField]
	List<GuildBattlePartyInfoItem> unitInfos;

	[SerializeField]
	UILabel leaderSkillNameLabel;

	[SerializeField]
	UILabel leaderSkillDescriptionLabel;

	[SerializeField]
	UILabel supportSkillNameLabel;

	[SerializeField]
	UILabel supportSkillDescriptionLabel;

	[SerializeField]
	UILabel equipAbilityNameLabel;

	[SerializeField]
	UILabel equipAbilityDescriptionLabel;

	[SerializeField]
	UILabel equipAbilityTimeLabel;

	[SerializeField]
	UILabel equipAbilityLevelLabel;

	[SerializeField]
	UI2DSprite equipAbilityIconSprite;

	[SerializeField]
	GameObject equipAbilityActiveRootObject;

	[SerializeField]
	GameObject equipAbilityInactiveRootObject;

	[SerializeField]
	UIButton closeButton;

	#endregion


	#region プロパティ

	public List<GuildBattlePartyInfoItem> UnitInfos
	{
		get { return unitInfos; }
	}

	public UILabel LeaderSkillNameLabel
	{
		get { return leaderSkillNameLabel; }
	}

	public UILabel LeaderSkillDescriptionLabel
	{
		get { return leaderSkillDescriptionLabel; }
	}

	public UILabel SupportSkillNameLabel
	{
		get { return supportSkillNameLabel; }
	}

	public UILabel SupportSkillDescriptionLabel
	{
		get { return supportSkillDescriptionLabel; }
	}

	public UILabel EquipAbilityNameLabel
	{
		get { return equipAbilityNameLabel; }
	}
	
	public UILabel EquipAbilityDescriptionLabel
	{
		get { return equipAbilityDescriptionLabel; }
	}

	public UILabel EquipAbilityTimeLabel
	{
		get { return equipAbilityTimeLabel; }
	}

	public UILabel EquipAbilityLevelLabel
	{
		get { return equipAbilityLevelLabel; }
	}

	public UI2DSprite EquipAbilityIconSprite
	{
		get { return equipAbilityIconSprite; }
	}

	public GameObject EquipAbilityActiveRootObject
	{
		get { return equipAbilityActiveRootObject; }
	}

	public GameObject EquipAbilityInactiveRootObject
	{
		get { return equipAbilityInactiveRootObject; }
	}

	public UIButton CloseButton
	{
		get { return closeButton; }
	}
	
	/// <summary>
	/// Read from GuildBattle.Detail on each UpdateViewOnce and null until the first call.
	/// </summary>
	public Party PartyData { get; private set; }

	#endregion



	#region 公開メソッド

	/// <summary>
	/// 情報を準備する
	/// </summary>
	public void Prepare()
	{
		UpdateViewOnce();
	}

	/// <summary>
	/// 情報を1度だけ更新する
	/// </summary>
	public void UpdateViewOnce()
	{
		PartyData = SingletonMonoBehaviour<GuildBattle>.Instance.Detail.Party;

		// UnitInfos must hold at least PARTY_MAX items. Slot 0 is the leader. SUPPORT_UNIT_INDEX
		// is one-based, so the support slot is that value minus one.
		for (int i = 0; i < GuildBattle.PARTY_MAX; i++)
		{
			Unit unit = null;
			// For an empty slot, unit is null when the index is past the list and is the dummy
			// unit when the slot holds one; isEmpty is true in both cases.
			bool isEmpty = !TryGetUnit(i, out unit);
			bool isLeader = (i == 0);
			bool isSupport = (i == GuildBattle.SUPPORT_UNIT_INDEX - 1);
			UnitInfos[i].Prepare(unit, isEmpty, isLeader, isSupport);
		}

		Unit leaderUnit = GetLeaderUnit();
		// The leader comes from PartyData.Leader, not from slot 0, and must not be null. A dummy
		// leader shows "なし" and an empty description.
		SetLeaderSkillNameLabel(!leaderUnit.IsDummy ? leaderUnit.Master.LeaderSkillResponse.Name : "なし");
		SetLeaderSkillDescriptionLabel(!leaderUnit.IsDummy ? leaderUnit.Master.LeaderSkillResponse.Description : string.Empty);
		
		Unit supportUnit = null;
		// TryGetSupportUnit returns true when the slot is empty, so it is negated before reading
		// the skill. The support unit's leader skill is what appears as the support skill.
		bool isSupportEmpty = TryGetSupportUnit(out supportUnit);
		SetSupportSkillNameLabel(!isSupportEmpty ? supportUnit.Master.LeaderSkillResponse.Name : "なし");
		SetSupportSkillDescriptionLabel(!isSupportEmpty ? supportUnit.Master.LeaderSkillResponse.Description : string.Empty);

		//ユーザー能力情報を取得
		GuildBattleUserAbilityData userAbility = SingletonMonoBehaviour<GuildBattle>.Instance.Information.UserInfo.UserAbility;

		// When no ability is equipped, only the two roots are toggled, and the ability labels keep
		// whatever text they held before.
		if (userAbility.IsEquipped)
		{
			// The master entry is looked up by the user's ability id. The icon and level come from
			// the user data; the name, description and duration come from the master.
			GuildBattleAbilityMasterData masterAbility = SingletonMonoBehaviour<GuildBattle>.Instance.AbilityMaster.GetMaster(userAbility.Id);

			EquipAbilityActiveRootObject.SetActive(true);
			EquipAbilityInactiveRootObject.SetActive(false);

			SetEquipAbilityNameLabel(masterAbility.Name);
			SetEquipAbilityIconSprite(userAbility.GetIcon());
			SetEquipAbilityDescriptionLabel(masterAbility.Description);
			SetEquipAbilityTimeLabel(masterAbility.GetTimeText());
			SetEquipAbilityLevelLabel(userAbility.Level);
		}
		else
		{
			EquipAbilityActiveRootObject.SetActive(false);
			EquipAbilityInactiveRootObject.SetActive(true);
		}
	}

	#endregion


	Unit GetLeaderUnit()
	{
		return PartyData.Leader;
	}

	bool TryGetSupportUnit(out Unit unit)
	{
		// Returns true when the support slot is empty or dummy, the reverse of TryGetUnit's
		// result.
		bool isEmpty = !TryGetUnit(GuildBattle.SUPPORT_UNIT_INDEX - 1, out unit);
		return isEmpty;
	}

	bool TryGetUnit(int index, out Unit unit)
	{
		unit = null;
		// An index at or beyond the unit count yields false, with unit left null.
		if (index >= PartyData.Units.Count)
		{
			return false;
		}
		unit = PartyData.Units[index];
		// A dummy unit yields false, but unit still refers to the dummy.
		if (unit.IsDummy)
		{
			return false;
		}
		return true;
	}

	void SetLeaderSkillNameLabel(string text)
	{
		LeaderSkillNameLabel.text = text;
	}

	void SetLeaderSkillDescriptionLabel(string text)
	{
		LeaderSkillDescriptionLabel.text = text;
	}

	void SetSupportSkillNameLabel(string text)
	{
		SupportSkillNameLabel.text = text;
	}

	void SetSupportSkillDescriptionLabel(string text)
	{
		SupportSkillDescriptionLabel.text = text;
	}

	private void SetEquipAbilityNameLabel(string text)
	{
		EquipAbilityNameLabel.text = text;
	}

	private void SetEquipAbilityDescriptionLabel(string text)
	{
		EquipAbilityDescriptionLabel.text = text;
	}

	private void SetEquipAbilityTimeLabel(string text)
	{
		EquipAbilityTimeLabel.text = "効果時間 " + text;
	}

	private void SetEquipAbilityLevelLabel(int level)
	{
		EquipAbilityLevelLabel.text = "Lv" + level;
	}

	private void SetEquipAbilityIconSprite(string sprite)
	{
		EquipAbilityIconSprite.sprite2D = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite(sprite);
	}


}
