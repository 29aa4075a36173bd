using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// ユニット(味方・敵・空き枠の共通部分).
/// </summary>
public class Unit
{
	public static readonly float PINCH_THRESHOLD = 0.3f;
	public static readonly int MAX_ABILITY = 3;
	public static readonly int MAX_BASE_EFFECT = 3;
	public static readonly int MAX_REGALIA_COUNT = 3;
	public static readonly int AWAKE_LEVEL_STEP = 5;
	public static readonly Color MAX_LEVEL_LABEL_COLOR = new Color32(0xFF, 0xC8, 0x50, 0xFF);

	public static readonly string EmptyIconPath = "Units/Icon/Empty";
	public static readonly string DummyIconPath = "Units/Icon/Dummy";

	const int HUMAN_SPECIES_ID = 1;
	const int ART_SPECIES_ID = 2;

	/// <summary>
	/// 生成用パラメータ.
	/// </summary>
	public class Parameter
	{
		public int masterId;
		public UnitMasterData master;
		public Attribute attribute;
		public int level = 1;
		public int exp;
		public int totalExp;
		public int nextExp;
		public int maxHp;
		public int maxSp;
		public int attack;
		public float dfRate = 1.0f;
		public int speed;
		public int maxActionCount = 1;
		public int positionId;
		public Battle.UnitGenre genre;
		public JobType jobType = JobType.None;
		public int groupId;
		public API.UnitActiveSkillResponse skill;
		public int skillLevel;
		public int skillExp;
		public int skillTotalExp;
		public int skillNextExp;
		public List<UnitAbility> abilities;
		public List<string> partnerIds;
		public List<string> belongingIds;
		public BelongingType belongingStatus;
		public int unlockPartnerCount;
		public bool displayNewBadge;
		public bool favorite;
		public int awakeCount;
		public int awakeCountByItem;
		public List<API.EvolutionMapResponse> evolutionMaps;
		public API.UnitDressupResponse dressup;
		public int createdAt;
		public List<string> regaliaIds;
		public List<API.RegaliaResponse> regalias;
		public int maxRegaliaCount;
	}

	/// <summary>
	/// 所属状態.
	/// </summary>
	public enum BelongingType
	{
		OWN		= 0,	// 所持のみ.
		PARTY	= 1,	// パーティに所属.
		PARTNER	= 2,	// パートナーとして所属.
	}

	/// <summary>
	/// 戦闘中の状態.
	/// </summary>
	public enum State
	{
		Idle,		// 待機.
		Ready,		// 行動準備完了.
		Doing,		// 行動中.
		WaitDeath,	// 死亡演出待ち.
		Death,		// 死亡.
		Disable,	// 無効(空き枠).
	}

	/// <summary>
	/// 属性.
	/// </summary>
	public class Attribute
	{
		public enum TypeName
		{
			None	= 0,
			Fire	= 1,	// 火.
			Water	= 2,	// 水.
			Wood	= 3,	// 木.
			Light	= 4,	// 光.
			Dark	= 5,	// 闇.
		}

		public static readonly float ADVANTAGE_RATE = 1.5f;
		public static readonly float DISADVANTAGE_RATE = 0.75f;

		static readonly Dictionary<TypeName, Attribute> attributeMap = new Dictionary<TypeName, Attribute> {
			{ TypeName.None,	new Attribute(TypeName.None,	new Color32(0x80, 0x80, 0x80, 0xFF)) },
			{ TypeName.Fire,	new Attribute(TypeName.Fire,	new Color32(0xFF, 0x50, 0x3C, 0xFF)) },
			{ TypeName.Water,	new Attribute(TypeName.Water,	new Color32(0x3C, 0x8C, 0xFF, 0xFF)) },
			{ TypeName.Wood,	new Attribute(TypeName.Wood,	new Color32(0x50, 0xC8, 0x3C, 0xFF)) },
			{ TypeName.Light,	new Attribute(TypeName.Light,	new Color32(0xFF, 0xE6, 0x50, 0xFF)) },
			{ TypeName.Dark,	new Attribute(TypeName.Dark,	new Color32(0xA0, 0x50, 0xDC, 0xFF)) },
		};

		Attribute(TypeName type, Color baseColor)
		{
			Type = type;
			BaseColor = baseColor;
		}

		public TypeName Type { get; private set; }

		public Color BaseColor { get; private set; }

		public string SpriteName
		{
			get { return string.Format("Attribute{0}", (int)Type); }
		}

		public static Attribute Find(int id)
		{
			Attribute attribute;
			if (attributeMap.TryGetValue((TypeName)id, out attribute)) {
				return attribute;
			}
			return attributeMap[TypeName.None];
		}

		/// <summary>
		/// この属性が other の属性に弱いかどうか.
		/// </summary>
		public bool IsBlind(Attribute other)
		{
			if (other == null) {
				return false;
			}
			switch (Type) {
			case TypeName.Fire:
				return other.Type == TypeName.Water;
			case TypeName.Water:
				return other.Type == TypeName.Wood;
			case TypeName.Wood:
				return other.Type == TypeName.Fire;
			case TypeName.Light:
				return other.Type == TypeName.Dark;
			case TypeName.Dark:
				return other.Type == TypeName.Light;
			}
			return false;
		}

		/// <summary>
		/// この属性で target を攻撃したときの倍率.
		/// 全体型は相性の不利を受けない.
		/// </summary>
		public float GetRelationRate(Attribute target, JobType targetJobType)
		{
			if (target == null) {
				return 1.0f;
			}
			if (target.IsBlind(this)) {
				return ADVANTAGE_RATE;
			}
			if (IsBlind(target) && targetJobType != JobType.Hero) {
				return DISADVANTAGE_RATE;
			}
			return 1.0f;
		}
	}

	public event Action<int> hpDelegate;
	public event Action<int> spDelegate;

	UnitMasterData master;
	Attribute attribute;
	List<Regalia> regalias;

	protected Unit()
	{
		Abilities = new List<UnitAbility>();
		PartnerIds = new List<string>();
		BelongingIds = new List<string>();
		RegaliaIds = new List<string>();
		EvolutionMaps = new List<API.EvolutionMapResponse>();
		RegaliaResponses = new List<API.RegaliaResponse>();
		DressupMap = new Dictionary<DressupPositionType, int>();
		JobType = JobType.None;
		DfRate = 1.0f;
		Level = 1;
		MaxActionCount = 1;
	}

	public Unit(string id, UnitType type, Parameter parameter)
		: this()
	{
		Id = id;
		Type = type;
		Status = State.Idle;
		ApplyParameter(parameter ?? new Parameter());
	}

	public Unit(Unit unit)
		: this()
	{
		CopyFrom(unit);
	}

	/// <summary>
	/// 別のユニットの内容にする(このユニットを持つ画面にもそのまま反映される).
	/// </summary>
	public void CopyFrom(Unit unit)
	{
		Id = unit.Id;
		Type = unit.Type;
		Status = unit.Status;
		MasterId = unit.MasterId;
		master = unit.master;
		attribute = unit.attribute;
		Level = unit.Level;
		Exp = unit.Exp;
		TotalExp = unit.TotalExp;
		NextExp = unit.NextExp;
		MaxHp = unit.MaxHp;
		Hp = unit.Hp;
		MaxSp = unit.MaxSp;
		Sp = unit.Sp;
		Attack = unit.Attack;
		DfRate = unit.DfRate;
		Speed = unit.Speed;
		MaxActionCount = unit.MaxActionCount;
		ActionCount = unit.ActionCount;
		PositionId = unit.PositionId;
		Genre = unit.Genre;
		JobType = unit.JobType;
		GroupId = unit.GroupId;
		Skill = unit.Skill;
		SkillLevel = unit.SkillLevel;
		SkillExp = unit.SkillExp;
		SkillTotalExp = unit.SkillTotalExp;
		SkillNextExp = unit.SkillNextExp;
		Abilities = new List<UnitAbility>(unit.Abilities);
		PartnerIds = new List<string>(unit.PartnerIds);
		BelongingIds = new List<string>(unit.BelongingIds);
		BelongingStatus = unit.BelongingStatus;
		UnlockPartnerCount = unit.UnlockPartnerCount;
		DisplayNewBadge = unit.DisplayNewBadge;
		Favorite = unit.Favorite;
		AwakeCount = unit.AwakeCount;
		AwakeCountByItem = unit.AwakeCountByItem;
		EvolutionMaps = new List<API.EvolutionMapResponse>(unit.EvolutionMaps);
		DressupMap = unit.DressupMap != null ? new Dictionary<DressupPositionType, int>(unit.DressupMap) : null;
		CreatedAt = unit.CreatedAt;
		RegaliaIds = new List<string>(unit.RegaliaIds);
		RegaliaResponses = new List<API.RegaliaResponse>(unit.RegaliaResponses);
		MaxRegaliaCount = unit.MaxRegaliaCount;
		AttackBonus = unit.AttackBonus;
		DefenseBonus = unit.DefenseBonus;
		DefenceBonus = unit.DefenceBonus;
		DropItem = unit.DropItem;
		IsShowRareEffect = unit.IsShowRareEffect;
		regalias = null;
	}

	void ApplyParameter(Parameter parameter)
	{
		MasterId = parameter.masterId;
		master = parameter.master;
		attribute = parameter.attribute;
		Level = parameter.level;
		Exp = parameter.exp;
		TotalExp = parameter.totalExp;
		NextExp = parameter.nextExp;
		MaxHp = parameter.maxHp;
		Hp = parameter.maxHp;
		MaxSp = parameter.maxSp;
		Sp = 0;
		Attack = parameter.attack;
		DfRate = parameter.dfRate;
		Speed = parameter.speed;
		MaxActionCount = parameter.maxActionCount;
		ActionCount = 0;
		PositionId = parameter.positionId;
		Genre = parameter.genre;
		JobType = parameter.jobType;
		if (JobType == JobType.None && master != null && master.TypeId > 0) {
			JobType = (JobType)master.TypeId;
		}
		GroupId = parameter.groupId;
		Skill = parameter.skill;
		SkillLevel = parameter.skillLevel;
		SkillExp = parameter.skillExp;
		SkillTotalExp = parameter.skillTotalExp;
		SkillNextExp = parameter.skillNextExp;
		if (parameter.abilities != null) {
			Abilities = new List<UnitAbility>(parameter.abilities);
		}
		if (parameter.partnerIds != null) {
			PartnerIds = new List<string>(parameter.partnerIds);
		}
		if (parameter.belongingIds != null) {
			BelongingIds = new List<string>(parameter.belongingIds);
		}
		BelongingStatus = parameter.belongingStatus;
		UnlockPartnerCount = parameter.unlockPartnerCount;
		DisplayNewBadge = parameter.displayNewBadge;
		Favorite = parameter.favorite;
		AwakeCount = parameter.awakeCount;
		AwakeCountByItem = parameter.awakeCountByItem;
		if (parameter.evolutionMaps != null) {
			EvolutionMaps = new List<API.EvolutionMapResponse>(parameter.evolutionMaps);
		}
		if (parameter.dressup != null) {
			DressupMap[DressupPositionType.Head] = parameter.dressup.HeadId;
			DressupMap[DressupPositionType.Face] = parameter.dressup.FaceId;
			DressupMap[DressupPositionType.Neck] = parameter.dressup.NeckId;
			DressupMap[DressupPositionType.Back] = parameter.dressup.BackId;
			DressupMap[DressupPositionType.Tail] = parameter.dressup.TailId;
			DressupMap[DressupPositionType.Skin] = parameter.dressup.SkinId;
		}
		CreatedAt = parameter.createdAt;
		if (parameter.regaliaIds != null) {
			RegaliaIds = new List<string>(parameter.regaliaIds);
		}
		if (parameter.regalias != null) {
			RegaliaResponses = new List<API.RegaliaResponse>(parameter.regalias);
		}
		MaxRegaliaCount = parameter.maxRegaliaCount;
	}

	public Unit Clone()
	{
		return new Unit(this);
	}

	/// <summary>
	/// マイページなどで減らした表示用のHPを戻す.
	/// </summary>
	public void Refresh()
	{
		Hp = MaxHp;
		Sp = 0;
	}

	//----------------------------------------------------
	// 基本情報.

	public string Id { get; protected set; }

	public int MasterId { get; protected set; }

	public UnitType Type { get; protected set; }

	public State Status { get; set; }

	public UnitMasterData Master
	{
		get
		{
			if (master == null && !IsDummy) {
				var masterMap = SingletonMonoBehaviour<UserService>.Instance.UnitMasterMap;
				if (masterMap != null && masterMap.ContainsKey(MasterId)) {
					master = masterMap[MasterId];
				}
			}
			return master;
		}
		set
		{
			master = value;
			if (value != null) {
				MasterId = value.Id;
			}
		}
	}

	public void SetMasterData(API.UnitMasterDataResponse response)
	{
		Master = UnitMasterData.CreateHero(response);
		JobType = (JobType)response.TypeId;
		GroupId = response.GroupId;
		Skill = response.ActiveSkill;
		Abilities = response.Abilities.ConvertAll(r => new UnitAbility(r));
		EvolutionMaps = new List<API.EvolutionMapResponse>();
	}

	public bool IsDummy { get { return Type == UnitType.Dummy; } }
	public bool IsHero { get { return Type == UnitType.Hero; } }
	public bool IsMonster { get { return Type == UnitType.Monster; } }

	public string Name { get { return Master != null ? Master.Name : string.Empty; } }

	public string Description
	{
		get { return SingletonMonoBehaviour<ResourceService>.Instance.LoadFromMaster("masters/unit_description", MasterId); }
	}

	public int RarityId { get { return Master != null ? Master.RarityId : 0; } }

	public int RealmId { get { return Master != null ? Master.RealmId : 0; } }

	public int StoryId { get { return Master != null ? Master.StoryId : 0; } }

	public bool HasStory { get { return StoryId > 0; } }

	public Attribute Attr
	{
		get
		{
			if (attribute != null) {
				return attribute;
			}
			return Master != null && Master.Attribute != null ? Master.Attribute : Attribute.Find(0);
		}
	}

	public JobType JobType { get; set; }

	public int GroupId { get; protected set; }

	public Battle.UnitGenre Genre { get; protected set; }

	public int PositionId { get; set; }

	public int CreatedAt { get; protected set; }

	public bool DisplayNewBadge { get; set; }

	public bool IsShowRareEffect { get; protected set; }

	public DropItem DropItem { get; set; }

	public bool IsHuman { get { return Master != null && Master.SpeciesId == HUMAN_SPECIES_ID; } }

	public bool IsArt { get { return Master != null && Master.SpeciesId == ART_SPECIES_ID; } }

	public string RealmSpriteName { get { return GetRealmSpriteName(RealmId); } }

	public string RealmName
	{
		get
		{
			switch ((RealmType)RealmId) {
			case RealmType.Huma:		return "人類";
			case RealmType.Spare:		return "予備種";
			case RealmType.Animal:		return "獣族";
			case RealmType.Blood:		return "血族";
			case RealmType.Sky:			return "天空";
			case RealmType.Hell:		return "地獄";
			case RealmType.Independent:	return "独立勢力";
			}
			return string.Empty;
		}
	}

	public string JobTypeSpriteName { get { return GetJobTypeSpriteName(JobType); } }

	public string JobTypeName
	{
		get
		{
			switch (JobType) {
			case JobType.Hero:		return "全体";
			case JobType.Killer:	return "剣士型";
			case JobType.Attacker:	return "攻撃型";
			case JobType.Defender:	return "守備型";
			case JobType.Jammer:	return "妨害型";
			case JobType.Supporter:	return "支援型";
			}
			return string.Empty;
		}
	}

	//----------------------------------------------------
	// レベル・経験値.

	public int Level { get; set; }
	public int Exp { get; set; }
	public int TotalExp { get; set; }
	public int NextExp { get; set; }

	public string LevelText { get { return string.Format("Lv{0}", Level); } }

	public int AwakeMaxLevel
	{
		get { return (Master != null ? Master.MaxLevel : Level) + AwakeCount * AWAKE_LEVEL_STEP; }
	}

	public bool IsMaxLevel { get { return Level >= AwakeMaxLevel; } }

	public Color LevelLabelColor { get { return IsMaxLevel ? MAX_LEVEL_LABEL_COLOR : Color.white; } }

	/// <summary>
	/// 指定レベルから次のレベルまでに必要な経験値.
	/// 現在レベルはサーバーの値を使い、それ以外はレベルに比例させる.
	/// </summary>
	public int NextExpFor(int level)
	{
		return ComputeNextExp(level, Level, NextExp);
	}

	public int SkillMaxLevel
	{
		get
		{
			if (Skill != null) {
				return Skill.MaxLevel;
			}
			if (Master != null && Master.ActiveSkillResponse != null) {
				return Master.ActiveSkillResponse.MaxLevel;
			}
			return SkillLevel;
		}
	}

	public int NextSkillExpFor(int level)
	{
		return ComputeNextExp(level, SkillLevel, SkillNextExp);
	}

	static int ComputeNextExp(int level, int currentLevel, int currentNextExp)
	{
		if (level == currentLevel && currentNextExp > 0) {
			return currentNextExp;
		}
		if (currentLevel > 0 && currentNextExp > 0) {
			return Mathf.Max(1, currentNextExp * level / currentLevel);
		}
		return Mathf.Max(1, level) * 100;
	}

	/// <summary>
	/// 指定レベルの最大HP(初期値から最大レベルの値まで線形).
	/// </summary>
	public int ComputeHp(int level)
	{
		if (Master == null) {
			return MaxHp;
		}
		return Interpolate(Master.BaseHp, Master.MaxHp, level);
	}

	/// <summary>
	/// 指定レベルの攻撃力(初期値から最大レベルの値まで線形).
	/// </summary>
	public int ComputeAtk(int level)
	{
		if (Master == null) {
			return Attack;
		}
		return Interpolate(Master.BaseAtk, Master.MaxAtk, level);
	}

	int Interpolate(int baseValue, int maxValue, int level)
	{
		if (Master.MaxLevel <= 1) {
			return maxValue;
		}
		float t = Mathf.Clamp01((float)(level - 1) / (Master.MaxLevel - 1));
		return Mathf.RoundToInt(Mathf.Lerp(baseValue, maxValue, t));
	}

	public virtual void SetLevelAndUpdateParameter(int level)
	{
		Level = level;
		Exp = 0;
		NextExp = 0;
		NextExp = NextExpFor(level);
		MaxHp = ComputeHp(level);
		Hp = MaxHp;
		Attack = ComputeAtk(level);
	}

	//----------------------------------------------------
	// ステータス.

	public int MaxHp { get; set; }
	public int Hp { get; set; }
	public int MaxSp { get; set; }
	public int Sp { get; set; }
	public int Attack { get; set; }
	public float DfRate { get; set; }
	public int Speed { get; set; }
	public int MaxActionCount { get; set; }
	public int ActionCount { get; set; }

	public int AttackBonus { get; set; }
	public int DefenseBonus { get; set; }
	public int DefenceBonus { get; set; }

	public int MyPageHp { get { return MaxHp; } }
	public int MyPageAttack { get { return Attack + AttackBonus; } }
	public int MyPageSpeed { get { return Speed; } }

	public string HpBonusText { get { return FormatBonus(0); } }
	public string AttackBonusText { get { return FormatBonus(AttackBonus); } }
	public string SpeedBonusText { get { return FormatBonus(0); } }

	static string FormatBonus(int value)
	{
		return value < 0 ? value.ToString() : string.Format("+{0}", value);
	}

	public List<float> AttackRates
	{
		get { return Master != null && Master.AtkRates != null ? Master.AtkRates : new List<float>(); }
	}

	public int AttackCount { get { return Mathf.Max(AttackRates.Count, 1); } }

	public UnitRange AttackRange { get { return Master != null ? Master.AtkRange : UnitRange.Near; } }

	public int AttackReach { get { return Master != null ? Master.AtkReach : 0; } }

	//----------------------------------------------------
	// スキル・アビリティ.

	public API.UnitActiveSkillResponse Skill { get; protected set; }
	public int SkillLevel { get; set; }
	public int SkillExp { get; set; }
	public int SkillTotalExp { get; set; }
	public int SkillNextExp { get; set; }

	public List<UnitAbility> Abilities { get; protected set; }

	//----------------------------------------------------
	// 覚醒・進化.

	public int AwakeCount { get; set; }
	public int AwakeCountByItem { get; set; }

	public bool IsAwake { get { return AwakeCount > 0; } }

	public bool IsAwakeLimit { get { return Master == null || AwakeCount >= Master.AwakeLimit; } }

	public List<API.EvolutionMapResponse> EvolutionMaps { get; protected set; }

	public bool IsEvolutionable { get { return EvolutionMaps != null && EvolutionMaps.Count > 0; } }

	//----------------------------------------------------
	// パートナー・所属.

	public List<string> PartnerIds { get; protected set; }
	public List<string> BelongingIds { get; protected set; }
	public BelongingType BelongingStatus { get; set; }
	public int UnlockPartnerCount { get; protected set; }

	public int PartnerCapacity { get { return UnlockPartnerCount; } }

	public bool CanUnlockPartner { get { return Master != null && UnlockPartnerCount < Master.MaxPartnerCount; } }

	public string FindPartnerIdByIndex(int index)
	{
		if (index < 0 || index >= PartnerIds.Count) {
			return null;
		}
		return PartnerIds[index];
	}

	/// <summary>
	/// パートナー枠ごとの所持ユニット(見つからない枠は null).
	/// </summary>
	public List<Unit> PartnerInstances
	{
		get
		{
			var unitMap = SingletonMonoBehaviour<UserService>.Instance.UnitMap;
			return PartnerIds.Select(id => {
				Unit partner;
				return id != null && unitMap.TryGetValue(id, out partner) ? partner : null;
			}).ToList();
		}
	}

	public bool IsPartyMember { get { return BelongingStatus == BelongingType.PARTY; } }

	public bool IsPartner { get { return BelongingStatus == BelongingType.PARTNER; } }

	public bool IsLeader
	{
		get
		{
			var leader = SingletonMonoBehaviour<UserService>.Instance.Player.LeaderUnit;
			return leader != null && leader.Id == Id;
		}
	}

	public bool IsHelper
	{
		get
		{
			var helper = SingletonMonoBehaviour<UserService>.Instance.Player.HelperUnit;
			return helper != null && helper.Id == Id;
		}
	}

	public bool IsGuildBattleArt
	{
		get { return SingletonMonoBehaviour<UserService>.Instance.ArtUnitMap.ContainsKey(Id); }
	}

	public bool IsMyUnit
	{
		get { return !IsDummy && Id != null && SingletonMonoBehaviour<UserService>.Instance.UnitMap.ContainsKey(Id); }
	}

	//----------------------------------------------------
	// お気に入り・売却.

	public bool Favorite { get; set; }

	public bool IsFavorite { get { return Favorite; } }

	public void ToggleFavorite()
	{
		Favorite = !Favorite;
	}

	public string FavoriteSpriteName { get { return Favorite ? "FavoriteOn" : "FavoriteOff"; } }

	public bool IsSellable { get { return Master != null && Master.Sellable; } }

	public bool IsAddSellPriceUnit { get { return Master != null && Master.AddSellPrice > 0; } }

	public bool IsAddSellPriceEmpty { get { return !IsAddSellPriceUnit; } }

	public int SellingPrice
	{
		get { return Level * RarityId * 100 + (Master != null ? Master.AddSellPrice : 0); }
	}

	public int SellingMedalPrice
	{
		get { return Mathf.Max(RarityId - 2, 0) * (AwakeCount + 1); }
	}

	//----------------------------------------------------
	// レリクス.

	public List<string> RegaliaIds { get; protected set; }

	protected List<API.RegaliaResponse> RegaliaResponses { get; set; }

	public int MaxRegaliaCount { get; protected set; }

	public bool CanUnlockRegalia { get { return IsHuman && MaxRegaliaCount < MAX_REGALIA_COUNT; } }

	public bool RegaliaEquiped { get { return RegaliaIds.Any(id => !string.IsNullOrEmpty(id)); } }

	/// <summary>
	/// 装備枠ごとのレリクス(空き枠は null).
	/// </summary>
	public List<Regalia> Regalias
	{
		get
		{
			if (regalias == null) {
				regalias = RegaliaIds.Select(id => {
					if (string.IsNullOrEmpty(id)) {
						return null;
					}
					var response = RegaliaResponses.Find(r => r.Id == id);
					return response != null ? new Regalia(response) : null;
				}).ToList();
			}
			return regalias;
		}
	}

	//----------------------------------------------------
	// 着せ替え.

	public Dictionary<DressupPositionType, int> DressupMap { get; set; }

	public int DressupItemIdByPosition(DressupPositionType positionType)
	{
		int itemId;
		if (DressupMap != null && DressupMap.TryGetValue(positionType, out itemId)) {
			return itemId;
		}
		return 0;
	}

	public bool IsSkinEquipped { get { return DressupItemIdByPosition(DressupPositionType.Skin) != 0; } }

	public bool CanDressup { get { return IsHuman && Master.EquipableTypes != null && Master.EquipableTypes.Count > 0; } }

	public List<DressupItem> EquippedDressupParts
	{
		get
		{
			var list = new List<DressupItem>();
			if (DressupMap == null) {
				return list;
			}
			foreach (var pair in DressupMap) {
				if (pair.Key == DressupPositionType.Skin || pair.Value == 0) {
					continue;
				}
				list.Add(DressupItem.FindBy(pair.Value) ?? new DressupItem(pair.Value));
			}
			return list;
		}
	}

	//----------------------------------------------------
	// アセットのパス.

	public string IconPath { get { return IsDummy ? DummyIconPath : GetIconPath(Type, MasterId); } }

	public string IconAssetBundlePath { get { return IconPath.ToLower(); } }

	public Color IconColor { get { return IsDummy ? Color.gray : Color.white; } }

	public string CutinPath { get { return GetCutinPath(Type, MasterId); } }

	public string IllustAssetBundlePath { get { return GetIllustAssetBundlePath(Type, MasterId); } }

	public string LocalDataPath { get { return string.Format("Units/LocalData/{0}", MasterId); } }

	public string GachaUpAssetBundlePath { get { return GetGachaUpPath(MasterId).ToLower(); } }

	public string MotionAssetBundlePath { get { return string.Format("units/motion/{0}", MasterId); } }

	public string SkinMotionAssetBundlePath(int motionIndex)
	{
		return string.Format("units/motion/{0}_{1}", MasterId, motionIndex);
	}

	public string CurrentMotionAssetBundlePath
	{
		get
		{
			if (IsSkinEquipped) {
				var skin = DressupItem.FindBy(DressupItemIdByPosition(DressupPositionType.Skin));
				return SkinMotionAssetBundlePath(skin != null ? skin.MotionIndex : 0);
			}
			return MotionAssetBundlePath;
		}
	}

	public List<string> MyPageAssetBundlePathList
	{
		get { return new List<string> { CurrentMotionAssetBundlePath, IllustAssetBundlePath, IconAssetBundlePath }; }
	}

	//----------------------------------------------------
	// 戦闘中の状態.

	public bool IsReady { get { return Status == State.Ready; } }
	public bool IsDoing { get { return Status == State.Doing; } }
	public bool IsDead { get { return Status == State.WaitDeath || Status == State.Death; } }
	public bool IsLive { get { return !IsDummy && Status != State.Disable && !IsDead && LiveHp > 0; } }

	/// <summary>
	/// 生存判定に使うHP(戦闘中は現在HP).
	/// </summary>
	int LiveHp
	{
		get
		{
			var battleUnit = this as BattleUnit;
			return battleUnit != null ? battleUnit.CurrentHp : Hp;
		}
	}

	public virtual bool IsPinch
	{
		get { return Hp <= (int)(MaxHp * PINCH_THRESHOLD); }
	}

	public void ChangeStateForce(State state)
	{
		Status = state;
	}

	public void RaiseHpEvent(int value)
	{
		if (hpDelegate != null) {
			hpDelegate(value);
		}
	}

	public void RaiseSpEvent(int value)
	{
		if (spDelegate != null) {
			spDelegate(value);
		}
	}

	//----------------------------------------------------
	// 静的ヘルパー.

	public static string GetIconPath(UnitType type, int masterId)
	{
		return string.Format("{0}/Icon/{1}", GetAssetFolder(type), masterId);
	}

	public static string GetCutinPath(UnitType type, int masterId)
	{
		return string.Format("{0}/Cutin/{1}", GetAssetFolder(type), masterId);
	}

	public static string GetIllustAssetBundlePath(UnitType type, int masterId)
	{
		return GetIllustAssetBundlePath(type, masterId.ToString());
	}

	public static string GetIllustAssetBundlePath(UnitType type, string masterId)
	{
		return string.Format("{0}/Illust/{1}", GetAssetFolder(type), masterId).ToLower();
	}

	public static string GetMedalPath(int masterId)
	{
		return string.Format("Units/Medal/{0}", masterId);
	}

	public static string GetGachaUpPath(int masterId)
	{
		return string.Format("Units/GachaUp/{0}", masterId);
	}

	static string GetAssetFolder(UnitType type)
	{
		return type == UnitType.Monster ? "Monsters" : "Units";
	}

	public static string GetRealmSpriteName(int realmId)
	{
		return string.Format("Realm{0}", realmId);
	}

	public static string GetJobTypeSpriteName(JobType jobType)
	{
		if (jobType == JobType.None) {
			return string.Empty;
		}
		return string.Format("UnitType{0}", (int)jobType);
	}

	/// <summary>
	/// 覚醒回数のラベルを設定する(未覚醒なら隠す).
	/// </summary>
	public static void SetAwakeLabel(Unit unit, UILabel label)
	{
		if (label == null) {
			return;
		}
		bool isAwake = unit != null && !unit.IsDummy && unit.IsAwake;
		label.gameObject.SetActive(isAwake);
		label.text = isAwake ? string.Format("+{0}", unit.AwakeCount) : string.Empty;
	}
}
