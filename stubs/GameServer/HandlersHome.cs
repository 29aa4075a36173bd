// Stand-in for the game server: the lists the game fetches after login (gachas, items, regalias, assets, guild, banners ...).
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	static partial class Handlers
	{
		// GachaInfoRequest: a IsLogin. GachaInfoResponse: a Gachas, c ShowLimitedBadge, d GachaBadgeInfos.
		static Dictionary<string, object> GachaInfo(Call call, Dictionary<string, object> request) {
			var gachas = call.State.Seed.Gachas;
			return Map(
				"a", List(gachas, g => Map(
					"a", new List<object>(),
					"b", g.Cost,
					"c", g.CostName,
					"e", g.DropNum,
					"f", g.Free,
					"g", g.Id,
					"h", Map(
						"a", new List<object>(),
						"b", g.BannerId,
						"c", g == gachas[0],
						"d", g.Id,
						"e", g.Name,
						"f", 0,
						"g", g.TabIndex,
						"i", 0),
					"i", g.Name,
					"j", g.PayType,
					"k", g.PositionTypeId,
					"l", g.Spotlight,
					"o", g.ButtonPopup)),
				"c", false,
				"d", new List<object>());
		}

		// ItemListResponse: a Items.
		static Dictionary<string, object> ItemList(Call call, Dictionary<string, object> request) {
			return Map("a", List(call.Player.Items.Where(i => i.Count > 0), ItemShape));
		}

		// FetchRegaliasResponse: a RegaliaMasters, b Regalias (the seed's players own none).
		static Dictionary<string, object> FetchRegalias(Call call, Dictionary<string, object> request) {
			return Map("a", new List<object>(), "b", new List<object>());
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
		// The stand-in serves no asset bundles: the list is empty.
		static Dictionary<string, object> AssetInfos(Call call, Dictionary<string, object> request) {
			return Map(
				"a", false,
				"b", new List<object>(),
				"c", Crypto.Md5Hex(call.State.Seed.ServerVersion),
				"d", new List<object>());
		}

		// GuildStatusResponse: b SubscriptionGuildIds, c GuildJoinableAt (no guild: "a" absent).
		static Dictionary<string, object> GuildStatus(Call call, Dictionary<string, object> request) {
			return Map("b", new List<object>(), "c", 0);
		}

		// PoolBonusResponse: a CollectZeruByLevel, b Level, c MotionType, d ReceivedAt, e TillNextLevel.
		static Dictionary<string, object> PoolBonus(Call call, Dictionary<string, object> request) {
			var player = call.Player;
			return Map(
				"a", player.PoolLevel * call.State.Seed.PoolZeruPerLevel,
				"b", player.PoolLevel,
				"c", 0,
				"d", player.PoolReceivedAt,
				"e", 0);
		}

		// UserTopicListResponse: a UserTopics (UserTopicResponse: a Index, b Mute, c Topic).
		static Dictionary<string, object> UserTopicList(Call call, Dictionary<string, object> request) {
			return Map("a", List(call.Player.Topics, t => Map("a", t.Index, "b", t.Mute, "c", TopicShape(t))));
		}

		// FetchTopicsResponse: a Topics (the player's followed topics; no messages are kept).
		static Dictionary<string, object> FetchTopics(Call call, Dictionary<string, object> request) {
			return Map("a", List(call.Player.Topics, TopicShape));
		}

		// TopicResponse: a DataId, b Follower, c Genre, d Id, e IsFollow, f Messages, g Name, h OrderNum, i ShortName.
		static Dictionary<string, object> TopicShape(Topic t) {
			return Map(
				"a", t.DataId,
				"b", t.Follower,
				"c", Map("a", t.GenreId),
				"d", t.Id,
				"e", true,
				"f", new List<object>(),
				"g", t.Name,
				"h", t.Index,
				"i", t.ShortName);
		}

		// CampaignListResponse: a QuestCampaigns, b TrainingCampaigns, c LunaStoneCampaigns (the seed's quest campaigns).
		static Dictionary<string, object> CampaignList(Call call, Dictionary<string, object> request) {
			return Map("a", List(call.State.Seed.QuestCampaigns, QuestCampaignShape), "b", new List<object>(), "c", new List<object>());
		}

		// LoginBonusResponse: a CheckedAt, b LoginBonuses (none are offered), c BuyableLoginBonusItem.
		static Dictionary<string, object> LoginBonus(Call call, Dictionary<string, object> request) {
			return Map("a", State.Now(), "b", new List<object>(), "c", false);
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
				"m", e.DisplayOrder,
				"n", e.DisplayPriority)));
		}

		// BannerListResponse: a Banners.
		static Dictionary<string, object> BannerList(Call call, Dictionary<string, object> request) {
			return Map("a", List(call.State.Seed.Banners, b => Map(
				"a", b.BannerId,
				"b", b.BeginAt,
				"c", b.Command,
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

		// FetchFukubukurosResponse: a FukubukuroItems, b Fukubukuros (none on sale).
		static Dictionary<string, object> FetchFukubukuros(Call call, Dictionary<string, object> request) {
			return Map("a", new List<object>(), "b", new List<object>());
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
