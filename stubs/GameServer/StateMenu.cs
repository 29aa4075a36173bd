// Stand-in for the game server: the state of the other menu (profile, titles, configuration, items, trades, album, stamps).
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public sealed partial class Seed
	{
		public int NameUpdateSeconds;
		public int RealmUpdateSeconds;
		public List<Degree> Degrees;
		public List<SystemVoice> SystemVoices;
	}

	public sealed partial class Player
	{
		public string HelperId;
		public int NameUpdatableAt;
		public int RealmUpdatableAt;
		public List<int> DegreeIds;

		public Unit HelperUnit {
			get {
				var party = CurrentParty;
				return FindUnit(HelperId) ?? (party == null ? null : FindUnit(party.LeaderId));
			}
		}
	}

	public sealed partial class Configuration
	{
		public bool AutoSpeedUp;
		public bool SkillCutin;
		public bool AutoSellZeruArt;
		public bool BattleNotification1;
		public bool BattleNotification2;
		public bool BattleNotification3;
		public int BattleNotificationMinutesAgo;
		public float BattleTimeScale;
		public int QuestVoiceId = 1;
		public int MypageBgmId = 1;
		public string MypageBgmAssetName;
		public int BattleBgmId = 2;
	}

	public sealed class SystemVoice
	{
		public int Id;
		public string Name;
	}
}
