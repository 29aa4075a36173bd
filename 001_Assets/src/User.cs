/*
 * Holds the signed-in player's profile from the server and derives time-dependent values from it.
 * The constructor copies a UserResponse field by field, converting timestamps with
 * TimeTools.TimeAt. Setters for name, rank, exp, stamina, coin, free gacha point, both party ids
 * and the wallet fire the matching event, and EmitPropertyCallbacks replays current values to
 * listeners. Stored Stamina is only the value at StaminaUpdatedAt; CurrentStamina adds one point
 * per 180 seconds of server time since then, capped at MaxStamina unless stored stamina is already
 * above it.
 */
using System;
using System.Collections.Generic;
using UniLinq;
using UnityEngine;

[Serializable]
public class User
{
	public enum CureType
	{
		RankUp = 0,
		LunaStone = 1
	}

	public static readonly int FRIEND_APPLICATION_LIMIT = 50;
	/// <summary>
	/// Seconds of server time per naturally recovered stamina point, used by
	/// SpontaneousRecoveryStaminaInfos.
	/// </summary>
	public static readonly int STAMINA_RECOVERY_SECONDS = 180;

	[SerializeField]
	private string id;

	[SerializeField]
	private string name;

	[SerializeField]
	private int rank;

	[SerializeField]
	private int exp;

	[SerializeField]
	private int stamina;

	[SerializeField]
	private int coin;

	[SerializeField]
	private int point;

	[SerializeField]
	private int partyId;

	/// <summary>
	/// Unlike the other backing fields, this one lacks SerializeField, so Unity serialization skips
	/// it, and the constructor leaves it at 0.
	/// </summary>
	private int guildBattlePartyId;

	[SerializeField]
	private Wallet wallet;

	[SerializeField]
	private string number;

	[SerializeField]
	private string locale;

	[SerializeField]
	private string timeZone;

	[SerializeField]
	private Configuration configuration;

	[SerializeField]
	private UnlockQuestInformation unlockQuestInformation;

	[SerializeField]
	private TutorialStep tutorialStep;

	[SerializeField]
	private int chatUnitId;

	public bool IsCompleteStartDashMission;

	/// <summary>
	/// Each event below combines into or removes from one of these fields, and the matching
	/// property setter invokes it after storing the new value.
	/// </summary>
	private Action<string> nameCallback;

	private Action<int> rankCallback;

	private Action<int> expCallback;

	private Action<int> staminaCallback;

	private Action<int> coinCallback;

	private Action<int> pointCallback;

	private Action<int> partyIdCallback;

	private Action<int> guildBattlePartyIdCallback;

	private Action<Wallet> walletCallback;

	public event Action<string> nameDelegate
	{
		add
		{
			nameCallback = (Action<string>)Delegate.Combine(nameCallback, value);
		}
		remove
		{
			nameCallback = (Action<string>)Delegate.Remove(nameCallback, value);
		}
	}

	public event Action<int> rankeDelegate
	{
		add
		{
			rankCallback = (Action<int>)Delegate.Combine(rankCallback, value);
		}
		remove
		{
			rankCallback = (Action<int>)Delegate.Remove(rankCallback, value);
		}
	}

	public event Action<int> expDelegate
	{
		add
		{
			expCallback = (Action<int>)Delegate.Combine(expCallback, value);
		}
		remove
		{
			expCallback = (Action<int>)Delegate.Remove(expCallback, value);
		}
	}

	public event Action<int> staminaDelegate
	{
		add
		{
			staminaCallback = (Action<int>)Delegate.Combine(staminaCallback, value);
		}
		remove
		{
			staminaCallback = (Action<int>)Delegate.Remove(staminaCallback, value);
		}
	}

	public event Action<int> coinDelegate
	{
		add
		{
			coinCallback = (Action<int>)Delegate.Combine(coinCallback, value);
		}
		remove
		{
			coinCallback = (Action<int>)Delegate.Remove(coinCallback, value);
		}
	}

	public event Action<int> pointDelegate
	{
		add
		{
			pointCallback = (Action<int>)Delegate.Combine(pointCallback, value);
		}
		remove
		{
			pointCallback = (Action<int>)Delegate.Remove(pointCallback, value);
		}
	}

	public event Action<int> partyIdDelegate
	{
		add
		{
			partyIdCallback = (Action<int>)Delegate.Combine(partyIdCallback, value);
		}
		remove
		{
			partyIdCallback = (Action<int>)Delegate.Remove(partyIdCallback, value);
		}
	}

	public event Action<int> guildBattlePartyIdDelegate
	{
		add
		{
			guildBattlePartyIdCallback = (Action<int>)Delegate.Combine(guildBattlePartyIdCallback, value);
		}
		remove
		{
			guildBattlePartyIdCallback = (Action<int>)Delegate.Remove(guildBattlePartyIdCallback, value);
		}
	}

	public event Action<Wallet> walletDelegate
	{
		add
		{
			walletCallback = (Action<Wallet>)Delegate.Combine(walletCallback, value);
		}
		remove
		{
			walletCallback = (Action<Wallet>)Delegate.Remove(walletCallback, value);
		}
	}

	public string Id
	{
		get
		{
			return id;
		}
		private set
		{
			id = value;
		}
	}

	public string Name
	{
		get
		{
			return name;
		}
		set
		{
			name = value;
			// Setters fire even when the value is unchanged; EmitPropertyCallbacks relies on this
			// to push current values.
			if (nameCallback != null)
			{
				nameCallback(name);
			}
		}
	}

	public string Message { get; set; }

	public int Rank
	{
		get
		{
			return rank;
		}
		set
		{
			rank = value;
			if (rankCallback != null)
			{
				rankCallback(rank);
			}
		}
	}

	public int Exp
	{
		get
		{
			return exp;
		}
		set
		{
			exp = value;
			if (expCallback != null)
			{
				expCallback(exp);
			}
		}
	}

	public int NextExp { get; set; }

	public int Stamina
	{
		get
		{
			return stamina;
		}
		set
		{
			stamina = value;
			if (staminaCallback != null)
			{
				staminaCallback(stamina);
			}
		}
	}

	public DateTime StaminaUpdatedAt { get; set; }

	public int MaxStamina { get; set; }

	public int CurrentStamina
	{
		get
		{
			return CurrentStaminaInfos[0];
		}
	}

	/// <summary>
	/// Returns [current stamina, seconds already spent toward the next point]. Above MaxStamina no
	/// recovery applies and the seconds are 0. Example: Stamina 10, MaxStamina 50, 400 s elapsed
	/// gives 2 points and 40 s, so [12, 40]; with 30000 s elapsed, 166 points cap the total at
	/// min(176, 50) = 50 and the seconds are 30000 % 180 = 120.
	/// </summary>
	public int[] CurrentStaminaInfos
	{
		get
		{
			int num = 0;
			int num2 = 0;
			if (IsOverflow)
			{
				num = Stamina;
				return new int[2] { num, num2 };
			}
			int[] spontaneousRecoveryStaminaInfos = SpontaneousRecoveryStaminaInfos;
			int num3 = spontaneousRecoveryStaminaInfos[0];
			num2 = spontaneousRecoveryStaminaInfos[1];
			num = Mathf.Min(Stamina + num3, MaxStamina);
			return new int[2] { num, num2 };
		}
	}

	/// <summary>
	/// Returns [whole points recovered, leftover seconds] since StaminaUpdatedAt, flooring elapsed
	/// seconds; if server time is earlier than StaminaUpdatedAt both are 0.
	/// </summary>
	private int[] SpontaneousRecoveryStaminaInfos
	{
		get
		{
			int num = 0;
			int num2 = 0;
			DateTime nowServerTime = TimeTools.NowServerTime;
			if (nowServerTime < StaminaUpdatedAt)
			{
				return new int[2] { num, num2 };
			}
			int num3 = Mathf.FloorToInt((float)(nowServerTime - StaminaUpdatedAt).TotalSeconds);
			num = num3 / STAMINA_RECOVERY_SECONDS;
			num2 = num3 % STAMINA_RECOVERY_SECONDS;
			return new int[2] { num, num2 };
		}
	}

	[field: SerializeField]
	public int PeriodPoint { get; set; }

	public int BattlePoint { get; set; }

	public int MaxBattlePoint { get; set; }

	public int MaxFriend { get; set; }

	public int MaxUnit { get; set; }

	public int MaxRegalia { get; set; }

	public int Coin
	{
		get
		{
			return coin;
		}
		set
		{
			coin = value;
			if (coinCallback != null)
			{
				coinCallback(coin);
			}
		}
	}

	public int MedalCount
	{
		get
		{
			// Medal counts are not stored on User; each read asks UserService for the current item
			// count.
			return SingletonMonoBehaviour<UserService>.Instance.GetItemCount((Item)ExchangeableItem.MEDAL);
		}
	}

	public int DressMedalCount
	{
		get
		{
			return SingletonMonoBehaviour<UserService>.Instance.GetItemCount((Item)ExchangeableItem.DRESS_MEDAL);
		}
	}

	public int MultiMedalCount
	{
		get
		{
			return SingletonMonoBehaviour<UserService>.Instance.GetItemCount((Item)ExchangeableItem.MULTI_MEDAL);
		}
	}

	public int GuildMedalCount
	{
		get
		{
			return SingletonMonoBehaviour<UserService>.Instance.GetItemCount((Item)ExchangeableItem.GUILD_MEDAL);
		}
	}

	public int FreeGachaPoint
	{
		get
		{
			return point;
		}
		set
		{
			point = value;
			if (pointCallback != null)
			{
				pointCallback(point);
			}
		}
	}

	public int PartyId
	{
		get
		{
			return partyId;
		}
		set
		{
			partyId = value;
			if (partyIdCallback != null)
			{
				partyIdCallback(partyId);
			}
		}
	}

	public int GuildBattlePartyId
	{
		get
		{
			return guildBattlePartyId;
		}
		set
		{
			guildBattlePartyId = value;
			if (guildBattlePartyIdCallback != null)
			{
				guildBattlePartyIdCallback(guildBattlePartyId);
			}
		}
	}

	public int ContributionAmount { get; set; }

	public Unit LeaderUnit { get; set; }

	public Unit HelperUnit { get; set; }

	public Degree Degree { get; set; }

	public int LastQuestId { get; set; }

	public int MainStoryAreaId { get; set; }

	public ChapterType LastChapterType
	{
		get
		{
			// A LastQuestId of 0 means main story; otherwise the chapter is reached via quest,
			// stage, area and chapter maps in UserService, and any missing id throws
			// KeyNotFoundException.
			if (LastQuestId == 0)
			{
				return ChapterType.MainStory;
			}
			API.QuestMasterDataResponse questMasterDataResponse = SingletonMonoBehaviour<UserService>.Instance.QuestMap[LastQuestId];
			Stage stage = SingletonMonoBehaviour<UserService>.Instance.StageMap[questMasterDataResponse.StageId];
			Area area = SingletonMonoBehaviour<UserService>.Instance.AreaMap[stage.Master.AreaId];
			Chapter chapter = SingletonMonoBehaviour<UserService>.Instance.ChapterMap[area.Master.ChapterId];
			return chapter.Type;
		}
	}

	public Wallet Wallet
	{
		get
		{
			return wallet;
		}
		set
		{
			wallet = value;
			if (walletCallback != null)
			{
				walletCallback(wallet);
			}
		}
	}

	public string Number
	{
		get
		{
			return number;
		}
		private set
		{
			number = value;
		}
	}

	[field: SerializeField]
	public int RealmId { get; set; }

	public string Locale
	{
		get
		{
			return locale;
		}
		private set
		{
			locale = value;
		}
	}

	public string TimeZone
	{
		get
		{
			return timeZone;
		}
		private set
		{
			timeZone = value;
		}
	}

	public Configuration Configuration
	{
		get
		{
			return configuration;
		}
		set
		{
			configuration = value;
		}
	}

	public UnlockQuestInformation UnlockQuestInformation
	{
		get
		{
			return unlockQuestInformation;
		}
		set
		{
			unlockQuestInformation = value;
		}
	}

	public TutorialStep TutorialStep
	{
		get
		{
			return tutorialStep;
		}
		private set
		{
			tutorialStep = value;
		}
	}

	public int ChatUnitId
	{
		get
		{
			return chatUnitId;
		}
		set
		{
			chatUnitId = value;
		}
	}

	public int GuildJoinableAt { get; set; }

	public bool CanJoinGuild
	{
		get
		{
			// True once server time reaches the converted GuildJoinableAt, including the exact
			// moment; CanUpdateName follows the same rule with NameUpdatableAt.
			return TimeTools.NowServerTime >= TimeTools.TimeAt(GuildJoinableAt);
		}
	}

	public int NameUpdatableAt { get; set; }

	public bool CanUpdateName
	{
		get
		{
			return TimeTools.NowServerTime >= TimeTools.TimeAt(NameUpdatableAt);
		}
	}

	public int RealmUpdatableAt { get; set; }

	public bool IsMaxStamina
	{
		get
		{
			// Compares derived stamina, so it can turn true as time passes, while IsOverflow
			// compares only stored stamina. Example: Stamina 60, MaxStamina 50 gives IsOverflow
			// true, CurrentStamina 60, IsMaxStamina false, IsFullStamina true.
			return CurrentStamina == MaxStamina;
		}
	}

	public bool IsOverflow
	{
		get
		{
			return Stamina > MaxStamina;
		}
	}

	public bool IsFullStamina
	{
		get
		{
			return IsMaxStamina || IsOverflow;
		}
	}

	public bool IsRankupOverflow
	{
		get
		{
			// True when stored stamina exceeds twice the maximum, the ceiling that Cure(RankUp)
			// applies.
			return Stamina > MaxStamina * 2;
		}
	}

	public bool IsTutorial
	{
		get
		{
			return TutorialUtility.IsTutorial(tutorialStep);
		}
	}

	public User(API.UserResponse response)
	{
		// Setters fire callbacks here too, but no listener can be attached before the constructor
		// returns, so none is notified; GuildBattlePartyId is not set from the response.
		Id = response.Id;
		Name = response.Name;
		Message = response.Message;
		Rank = response.Rank;
		Exp = response.Exp;
		NextExp = response.NextExp;
		Stamina = response.Stamina;
		StaminaUpdatedAt = TimeTools.TimeAt(response.StaminaUpdatedAt);
		MaxStamina = response.MaxStamina;
		PeriodPoint = response.PeriodPoint;
		BattlePoint = response.BattlePoint;
		MaxBattlePoint = response.MaxBattlePoint;
		MaxFriend = response.MaxFriend;
		MaxUnit = response.MaxUnit;
		MaxRegalia = response.MaxRegalia;
		Coin = response.Coin;
		FreeGachaPoint = response.FreeGachaPoint;
		PartyId = response.PartyId;
		LastQuestId = response.LastQuestId;
		MainStoryAreaId = response.MainStoryAreaId;
		Wallet = new Wallet(response.Wallet);
		Number = response.Number;
		RealmId = response.RealmId;
		Locale = response.Locale;
		TimeZone = response.TimeZone;
		Configuration = new Configuration(response.Configuration);
		UnlockQuestInformation = new UnlockQuestInformation(response.LastUnlockAreaId, TimeTools.TimeAt(response.LastQuestUnlockedAt), response.LastUnlockAvailableMinutes);
		IsCompleteStartDashMission = response.IsCompleteStartDashMission;
		TutorialStep = (TutorialStep)response.TutorialStep;
		ChatUnitId = response.ChatUnitId;
		GuildJoinableAt = response.GuildJoinableAt;
		NameUpdatableAt = response.NameUpdatableAt;
		RealmUpdatableAt = response.RealmUpdatableAt;
		ContributionAmount = response.ContributionAmount;
		Degree = new Degree(response.Degree);
	}

	public void EmitPropertyCallbacks()
	{
		// Reassigns each property to itself so every subscribed listener receives the current
		// value, for example after subscribing late.
		Name = Name;
		Rank = Rank;
		Exp = Exp;
		Stamina = Stamina;
		BattlePoint = BattlePoint;
		Coin = Coin;
		FreeGachaPoint = FreeGachaPoint;
		PartyId = PartyId;
		Wallet = Wallet;
	}

	public void EmitStaminaCallbacks()
	{
		Stamina = Stamina;
	}

	public void RankUp(int nextExp)
	{
		// Rank fires its callback before NextExp and Exp change, so a rank listener still reads
		// the old NextExp and Exp; Exp then fires with 0, and the new rank goes to FoxService and
		// MATService.
		Rank++;
		NextExp = nextExp;
		Exp = 0;
		SingletonMonoBehaviour<FoxService>.Instance.SendLevelUp(Rank);
		SingletonMonoBehaviour<MATService>.Instance.LevelAchieved(Rank);
	}

	/// <summary>
	/// Both cases first fold natural recovery into Stamina through CurrentStamina. Example with
	/// MaxStamina 50: CurrentStamina 30 becomes 80 either way; CurrentStamina 70 becomes min(120,
	/// 100) = 100 for RankUp but 120 for LunaStone.
	/// </summary>
	public void Cure(CureType type)
	{
		switch (type)
		{
		case CureType.RankUp:
			Stamina = Mathf.Min(CurrentStamina + MaxStamina, MaxStamina * 2);
			break;
		case CureType.LunaStone:
			Stamina = CurrentStamina + MaxStamina;
			break;
		}
		// Restarting the timer after the assignment discards seconds already spent toward the next
		// point; the stamina callback has already fired before this timestamp changes.
		StaminaUpdatedAt = TimeTools.NowServerTime;
	}

	public List<Unit> PartyUnits(Party party)
	{
		List<Unit> list = new List<Unit>();
		// Skips dummy units and keeps only the first unit per Id, in party order; the All check
		// makes this quadratic in party size.
		foreach (Unit unit in party.Units)
		{
			if (!unit.IsDummy && list.All((Unit _unit) => _unit.Id != unit.Id))
			{
				list.Add(unit);
			}
		}
		return list;
	}

	public List<Unit> PartyMapUnits(Dictionary<int, Party> partyMap)
	{
		List<Unit> list = new List<Unit>();
		// Applies the same dummy and first-Id rules across all parties, in the dictionary's
		// enumeration order.
		foreach (Party value in partyMap.Values)
		{
			foreach (Unit unit in value.Units)
			{
				if (!unit.IsDummy && list.All((Unit _unit) => _unit.Id != unit.Id))
				{
					list.Add(unit);
				}
			}
		}
		return list;
	}

	public List<Unit> GuildBattlePartyMapUnits(Dictionary<int, Party> partyMap)
	{
		List<Unit> list = new List<Unit>();
		// Same collection rule as PartyMapUnits, applied to the guild battle party map passed in.
		foreach (Party value in partyMap.Values)
		{
			foreach (Unit unit in value.Units)
			{
				if (!unit.IsDummy && list.All((Unit _unit) => _unit.Id != unit.Id))
				{
					list.Add(unit);
				}
			}
		}
		return list;
	}
}
