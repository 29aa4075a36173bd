// Stand-in for the game server: the lists the game fetches after login (gachas, items, regalias, assets, guild, banners ...).
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	static partial class Handlers
	{
		// ItemListResponse: a Items.
		static Dictionary<string, object> ItemList(Call call, Dictionary<string, object> request) {
			return Map("a", List(call.Player.Items.Where(i => i.Count > 0), ItemShape));
		}

		// FetchRegaliaConstsResponse: a CompositeBonusRate, b LimitCount, c QualityTypes, d Rarities.
		static Dictionary<string, object> FetchRegaliaConsts(Call call, Dictionary<string, object> request) {
			var consts = call.State.Seed.RegaliaConsts;
			return Map(
				"a", consts.CompositeBonusRate,
				"b", consts.LimitCount,
				"c", List(consts.QualityTypes, q => Map("a", q.Color, "b", q.Id, "c", q.Name)),
				"d", List(consts.Rarities, r => Map("a", r.CompositeCostCoef, "b", r.Id)));
		}

		// AssetInfosRequest: AssetBundleHost, DeviceTypeId. AssetInfosResponse: a Clear, b Infos, c Chksum, d FetchMasterList.
		// The stand-in serves no asset bundles, only the master tables (HandlersMasters.cs).
		static Dictionary<string, object> AssetInfos(Call call, Dictionary<string, object> request) {
			return Map(
				"a", false,
				"b", new List<object>(),
				"c", Crypto.Md5Hex(call.State.Seed.ServerVersion),
				"d", Masters.Keys.Cast<object>().ToList());
		}

		// GuildStatusResponse: a Guild (absent without one), b SubscriptionGuildIds, c GuildJoinableAt.
		static Dictionary<string, object> GuildStatus(Call call, Dictionary<string, object> request) {
			return GuildStatusShape(call);
		}

		// PoolBonusResponse: a CollectZeruByLevel, b Level, c MotionType, d ReceivedAt, e TillNextLevel.
		static Dictionary<string, object> PoolBonus(Call call, Dictionary<string, object> request) {
			var player = call.Player;
			return Map(
				"a", PoolCollected(call.State.Seed, player),
				"b", player.PoolLevel,
				"c", 0,
				"d", player.PoolReceivedAt,
				"e", PoolTillNextLevel(call.State.Seed, player));
		}

		// CampaignListResponse: a QuestCampaigns, b TrainingCampaigns, c LunaStoneCampaigns (the seed's quest campaigns).
		static Dictionary<string, object> CampaignList(Call call, Dictionary<string, object> request) {
			return Map("a", List(call.State.Seed.QuestCampaigns, QuestCampaignShape), "b", new List<object>(), "c", new List<object>());
		}

		// EventListResponse: a Events.
		static Dictionary<string, object> EventList(Call call, Dictionary<string, object> request) {
			return Map("a", List(call.State.Seed.Events, e => Map(
				"a", e.BeginAt,
				"b", e.ChapterId,
				"c", e.CountingEndAt,
				"d", e.EndAt,
				"e", e.EventId,
				"f", e.Id,
				"g", e.Name,
				"i", e.Type,
				"j", e.HelpUrl,
				"k", e.EventCloseAt,
				"l", e.BreakHours.Cast<object>().ToList(),
				"m", e.DisplayOrder,
				"n", e.DisplayPriority)));
		}

		// BannerListResponse: a Banners.
		static Dictionary<string, object> BannerList(Call call, Dictionary<string, object> request) {
			return Map("a", List(call.State.Seed.Banners, b => Map(
				"a", b.BannerId,
				"b", b.BeginAt,
				"c", b.Command,
				"d", b.CommandId,
				"e", b.CommandType,
				"f", b.Description,
				"g", b.EndAt,
				"h", b.HomeLocation,
				"i", b.Id,
				"j", b.Information,
				"k", b.Name,
				"l", b.SortOrder,
				"m", b.ListView)));
		}

		// ReadTipsRequest: a Size. ReadTipsResponse: a Tips.
		static Dictionary<string, object> ReadTips(Call call, Dictionary<string, object> request) {
			int size = Int(request, "a");
			var tips = call.State.Seed.Tips;
			return Map("a", List(size > 0 ? tips.Take(size) : tips, t => Map("a", t.Category, "b", t.Id, "c", t.Message, "d", t.Title)));
		}

		// MypageAnimationAssetNameResponse: a AssetName, b BeginAt, c EndAt.
		static Dictionary<string, object> MypageAnimationAssetName(Call call, Dictionary<string, object> request) {
			var asset = call.State.Seed.MypageAnimation;
			return Map("a", asset.AssetName, "b", asset.BeginAt, "c", asset.EndAt);
		}

		// MypageSpecialBgmResponse: a AssetName, b BeginAt, c EndAt, d Name.
		static Dictionary<string, object> MypageSpecialBgm(Call call, Dictionary<string, object> request) {
			var asset = call.State.Seed.MypageBgm;
			return Map("a", asset.AssetName, "b", asset.BeginAt, "c", asset.EndAt, "d", asset.Name);
		}

		// AvailableStampsResponse: a Stamps (UserStampResponse: a Id, b AssetName, c Available, d SpriteId).
		static Dictionary<string, object> AvailableStamps(Call call, Dictionary<string, object> request) {
			var owned = call.Player.StampIds;
			return Map("a", List(call.State.Seed.Stamps, s => Map(
				"a", s.Id,
				"b", s.AssetName,
				"c", owned.Contains(s.Id),
				"d", s.SpriteId)));
		}

		// AvailableBgMusicItemsResponse: a BgmList (UserBgMusicResponse).
		static Dictionary<string, object> AvailableBgMusicItems(Call call, Dictionary<string, object> request) {
			var owned = call.Player.BgMusicIds;
			return Map("a", List(call.State.Seed.BgMusics, m => Map(
				"a", m.AssetName,
				"b", owned.Contains(m.Id),
				"c", m.Id,
				"d", m.Name,
				"e", m.Battle,
				"f", m.Home,
				"g", m.SortOrder)));
		}
	}
}
