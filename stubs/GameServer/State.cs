// Stand-in for the game server: the in-memory state (accounts, clients, players) seeded from seed.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed partial class State
	{
		static readonly JsonSerializerOptions Json = new JsonSerializerOptions {
			PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower,
			IncludeFields = true,
			ReadCommentHandling = JsonCommentHandling.Skip,
			AllowTrailingCommas = true
		};

		readonly Dictionary<string, Client> clients = new Dictionary<string, Client>();
		readonly List<Player> players = new List<Player>();
		int lastNumber;

		public Seed Seed { get; private set; }

		public static State Load(string path) {
			var state = new State();
			var seed = JsonNode.Parse(File.ReadAllText(path), null, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });
			foreach (var part in Directory.GetFiles(Path.GetDirectoryName(path), "seed.*.json").OrderBy(f => f, StringComparer.Ordinal)) {
				Merge(seed, JsonNode.Parse(File.ReadAllText(part), null, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }));
			}
			state.Seed = seed.Deserialize<Seed>(Json);
			state.lastNumber = state.Seed.FirstPlayerNumber;
			foreach (var account in state.Seed.Accounts) {
				account.Player.StaminaUpdatedAt = Now();
				state.GiveMultiQuests(account.Player);
				state.players.Add(account.Player);
				state.clients[account.ClientId] = new Client { Id = account.ClientId, Secret = account.Secret, Player = account.Player };
			}
			return state;
		}

		// The seed's parts (seed.<area>.json beside seed.json): maps are merged key by key, lists are joined.
		static void Merge(JsonNode into, JsonNode part) {
			foreach (var entry in part.AsObject().ToList()) {
				var value = entry.Value == null ? null : entry.Value.DeepClone();
				var existing = into[entry.Key];
				if (existing is JsonObject && value is JsonObject) {
					Merge(existing, value);
				} else if (existing is JsonArray && value is JsonArray) {
					foreach (var item in value.AsArray().ToList()) {
						existing.AsArray().Add(item == null ? null : item.DeepClone());
					}
				} else {
					into[entry.Key] = value;
				}
			}
		}

		public static int Now() {
			return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		}

		public Client FindClient(string id) {
			Client client;
			return id != null && clients.TryGetValue(id, out client) ? client : null;
		}

		public Client ClientOf(Player player) {
			return clients.Values.FirstOrDefault(c => c.Player == player);
		}

		public Player FindByPlatform(string platformId) {
			if (string.IsNullOrEmpty(platformId)) {
				return null;
			}
			return players.FirstOrDefault(p => p.PlatformId == platformId);
		}

		public Player FindByMigrationCode(string code) {
			return players.FirstOrDefault(p => p.MigrationCode == code);
		}

		// A fresh player copied from the seed's template.
		public Player NewPlayer() {
			var player = Copy(Seed.NewPlayer);
			lastNumber++;
			player.Id = Guid.NewGuid().ToString("N");
			player.Number = lastNumber.ToString("D8");
			player.MigrationCode = Crypto.RandomToken(10, "ABCDEFGHJKLMNPQRSTUVWXYZ23456789");
			player.StaminaUpdatedAt = Now();
			foreach (var unit in player.Units) {
				unit.CreatedAt = Now();
			}
			players.Add(player);
			return player;
		}

		// A copy of a seed's template (null for null).
		public static T Copy<T>(T value) {
			return JsonSerializer.Deserialize<T>(JsonSerializer.Serialize(value, Json), Json);
		}

		// Gives the player to the client id with a new secret; the player's former client id stops working.
		public Client Bind(string clientId, Player player) {
			foreach (var old in clients.Values.Where(c => c.Player == player).ToList()) {
				clients.Remove(old.Id);
			}
			var client = new Client { Id = clientId, Secret = Crypto.RandomToken(32), Player = player };
			clients[clientId] = client;
			return client;
		}

		// JSON values of the seed (params maps) as wire values.
		public static object Plain(object value) {
			if (!(value is JsonElement element)) {
				return value;
			}
			switch (element.ValueKind) {
			case JsonValueKind.Object:
				return element.EnumerateObject().ToDictionary(p => p.Name, p => Plain(p.Value));
			case JsonValueKind.Array:
				return element.EnumerateArray().Select(e => Plain(e)).ToList();
			case JsonValueKind.String:
				return element.GetString();
			case JsonValueKind.Number:
				int i;
				if (element.TryGetInt32(out i)) {
					return i;
				}
				long l;
				return element.TryGetInt64(out l) ? (object)l : (float)element.GetDouble();
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			default:
				return null;
			}
		}

		public static Dictionary<string, object> Plain(Dictionary<string, object> map) {
			return map == null ? new Dictionary<string, object>() : map.ToDictionary(e => e.Key, e => Plain(e.Value));
		}
	}

	public sealed class Client
	{
		public string Id;
		public string Secret;
		public Player Player;
	}

	public sealed partial class Seed
	{
		public string ServerVersion;
		public string MinClientVersion;
		public int FirstPlayerNumber;
		public int StaminaRecoverySeconds;
		public int PoolZeruPerLevel;
		public Player NewPlayer;
		public List<UnitMaster> UnitMasters;
		public List<Account> Accounts;
		public List<Gacha> Gachas;
		public List<Banner> Banners;
		public List<Event> Events;
		public List<Stamp> Stamps;
		public List<BgMusic> BgMusics;
		public List<Tip> Tips;
		public MypageAsset MypageAnimation;
		public MypageAsset MypageBgm;
		public RegaliaConsts RegaliaConsts;

		public UnitMaster UnitMaster(int id) {
			return UnitMasters.First(m => m.Id == id);
		}
	}

	public sealed class Account
	{
		public string ClientId;
		public string Secret;
		public Player Player;
	}

	public sealed partial class Player
	{
		public string Id;
		public string Number;
		public string Name;
		public string Message;
		public int Rank;
		public int Exp;
		public int NextExp;
		public int Stamina;
		public int MaxStamina;
		public int StaminaUpdatedAt;
		public int Coin;
		public int FreeGachaPoint;
		public int PayStone;
		public int FreeStone;
		public int TutorialStep;
		public int RealmId;
		public int PartyId;
		public int ChatUnitId;
		public int MaxUnit;
		public int MaxFriend;
		public int MaxRegalia;
		public int MainStoryAreaId;
		public int LastQuestId;
		public string Locale;
		public string TimeZone;
		public Degree Degree;
		public Configuration Configuration;
		public string MigrationCode;
		public string PasswordMd5;
		public string PlatformId;
		public string DeviceId;
		public string DeviceToken;
		public int PoolLevel;
		public int PoolReceivedAt;
		public List<int> StampIds = new List<int>();
		public List<int> BgMusicIds = new List<int>();
		public List<Unit> Units = new List<Unit>();
		public List<Party> Parties = new List<Party>();
		public List<Item> Items = new List<Item>();
		public List<Chapter> Chapters = new List<Chapter>();
		public List<Area> Areas = new List<Area>();
		public List<Stage> Stages = new List<Stage>();
		public List<Topic> Topics = new List<Topic>();
		public List<QuestSession> QuestSessions = new List<QuestSession>();

		public Unit FindUnit(string id) {
			return Units.FirstOrDefault(u => u.Id == id);
		}

		public Party CurrentParty {
			get { return Parties.FirstOrDefault(p => p.Id == PartyId) ?? Parties.FirstOrDefault(); }
		}
	}

	public sealed class Degree
	{
		public int Id;
		public string Name;
		public string AssetName;
	}

	public sealed partial class Configuration
	{
		public bool AutoBattle;
		public bool AutoSkill;
		public bool AutoSphere;
		public float BgmVolume;
		public float SoundVolume;
		public float VoiceVolume;
		public bool EnergySaving;
		public bool PoolNotification;
		public bool ReduceEffect;
		public bool StaminaNotification;
	}

	public sealed partial class Unit
	{
		public string Id;
		public int MasterId;
		public int Level;
		public int Exp;
		public int NextExp;
		public int TotalExp;
		public int Hp;
		public int Atk;
		public int SkillLevel;
		public int AwakeCount;
		public bool Favorite;
		public int CreatedAt;
	}

	public sealed partial class UnitMaster
	{
		public int Id;
		public string Name;
		public string Kana;
		public string Description;
		public int RarityId;
		public int AttributeId;
		public int TypeId;
		public int GroupId;
		public int RealmId;
		public int SeriesId;
		public int SpeciesId;
		public int BaseHp;
		public int BaseAtk;
		public int MaxHp;
		public int MaxAtk;
		public int MaxLevel;
		public int Speed;
		public int AwakeLimit;
		public bool Sellable;
		public int AddSellPrice;
		public Skill Skill;
	}

	public sealed partial class Skill
	{
		public string Name;
		public string Description;
		public int MaxGauge;
		public int MaxLevel;
		public int TargetId, AtkRange, AtkReach;
		public List<Dictionary<string, object>> BaseParamMap = new List<Dictionary<string, object>>();
	}

	public sealed class Party
	{
		public int Id;
		public string LeaderId;
		public List<string> MemberIds;
	}

	public sealed class Item
	{
		public int Id;
		public string Type;
		public string Name;
		public int Count;
		public Dictionary<string, object> Params;
	}

	public sealed class Chapter
	{
		public int Id;
		public string Name;
		public int Type;
		public int Status;
	}

	public sealed partial class Area
	{
		public int Id;
		public int ChapterId;
		public string Name;
		public string NamePrefix;
		public int DisplayOrder;
		public bool Last;
		public int Status;
		public int AchievementPersent;
	}

	public sealed partial class Stage
	{
		public int Id;
		public int AreaId;
		public string Name;
		public string BossName;
		public int BossAttributeId;
		public int BattleBgId;
		public int DropArtId;
		public int MaskId;
		public bool Last;
		public int Status;
		public List<Quest> Quests;
	}

	public sealed class Quest
	{
		public int Id;
		public int Cost;
		public int DifficultTypeId;
		public int WaveCount;
	}

	public sealed class Topic
	{
		public int Id;
		public int Index;
		public int GenreId;
		public int DataId;
		public string Name;
		public string ShortName;
		public int Follower;
		public bool Mute;
	}

	public sealed partial class QuestSession
	{
		public string Id;
		public int QuestId;
		public int GameType;
		public int RetryCount;
	}

	public sealed partial class Gacha
	{
		public int Id;
		public string Name;
		public int Cost;
		public string CostName;
		public int DropNum;
		public bool Free;
		public int PayType;
		public int PositionTypeId;
		public bool Spotlight;
		public string ButtonPopup;
		public int BannerId;
		public int TabIndex;
	}

	public sealed class Banner
	{
		public int Id;
		public string BannerId;
		public string Name;
		public string Description;
		public string CommandType;
		public string Command;
		public int CommandId;
		public string HomeLocation;
		public int SortOrder;
		public bool Information;
		public bool ListView;
		public int BeginAt;
		public int EndAt;
	}

	public sealed partial class Event
	{
		public int Id;
		public int EventId;
		public int ChapterId;
		public string Name;
		public string Type;
		public string HelpUrl;
		public int DisplayOrder;
		public int DisplayPriority;
		public int BeginAt;
		public int EndAt;
		public int CountingEndAt;
		public int EventCloseAt;
	}

	public sealed class Stamp
	{
		public int Id;
		public string AssetName;
		public int SpriteId;
	}

	public sealed class BgMusic
	{
		public int Id;
		public string Name;
		public string AssetName;
		public bool Battle;
		public bool Home;
		public int SortOrder;
	}

	public sealed class Tip
	{
		public int Id;
		public int Category;
		public string Title;
		public string Message;
	}

	public sealed class MypageAsset
	{
		public string Name;
		public string AssetName;
		public int BeginAt;
		public int EndAt;
	}

	public sealed class RegaliaConsts
	{
		public float CompositeBonusRate;
		public int LimitCount;
		public List<RegaliaQuality> QualityTypes;
		public List<RegaliaRarity> Rarities;
	}

	public sealed class RegaliaQuality
	{
		public int Id;
		public string Name;
		public string Color;
	}

	public sealed class RegaliaRarity
	{
		public int Id;
		public float CompositeCostCoef;
	}
}
