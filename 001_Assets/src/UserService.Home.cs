using System;
using System.Collections.Generic;
using System.Linq;
using Promises;

/// <summary>
/// ギルド・フレンド・チャット・バッジ・プレゼント・ログインボーナス・マイページの表示
/// </summary>
public partial class UserService {
	#region ギルド
	/// <summary>
	/// 所属しているギルド (所属していなければ null)
	/// </summary>
	public Guild Guild { get; set; }

	/// <summary>
	/// 加入を申請しているギルドのID
	/// </summary>
	public List<int> SubscriptionGuildIds { get; set; } = new List<int>();

	/// <summary>
	/// 参加しているギルドバトルの予定
	/// </summary>
	public List<API.GuildBattleJoinedShedulesResponse> GuildBattleSchedules { get; private set; } = new List<API.GuildBattleJoinedShedulesResponse>();

	public bool BelongsToGuild {
		get { return Guild != null; }
	}

	/// <summary>
	/// 加入の申請中
	/// </summary>
	public bool PendingSubscription {
		get { return SubscriptionGuildIds.Count > 0; }
	}

	/// <summary>
	/// ギルドでのプレイヤー (所属していなければ null)
	/// </summary>
	public GuildMember PlayerAsGuildMember {
		get {
			if (Guild == null || Player == null) {
				return null;
			}
			if (Guild.Members != null) {
				return Guild.Members.FirstOrDefault(member => member.UserId == Player.Id);
			}
			return Guild.Master != null && Guild.Master.UserId == Player.Id ? Guild.Master : null;
		}
	}

	public void PrepareGuildStatus(API.GuildStatusResponse response) {
		if (response == null) {
			return;
		}
		Guild = response.Guild != null ? new Guild(response.Guild) : null;
		SubscriptionGuildIds = response.SubscriptionGuildIds == null
			? new List<int>()
			: response.SubscriptionGuildIds.Select(id => Convert.ToInt32(id)).ToList();
		if (Player != null) {
			Player.GuildJoinableAt = response.GuildJoinableAt;
		}
	}

	/// <summary>
	/// 参加しているギルドバトルの予定を取り直す (失敗しても先に進む)
	/// </summary>
	public Promise CheckGuildBattleSchedules() {
		var deferred = new Deferred();
		if (!BelongsToGuild) {
			GuildBattleSchedules = new List<API.GuildBattleJoinedShedulesResponse>();
			deferred.Resolve();
			return deferred;
		}
		API.Requester.StartWith(new API.GuildBattleScheduleRequest())
			.Done(res => {
				var response = (API.GuildBattleScheduleResponse)res;
				GuildBattleSchedules = response.Schedules ?? new List<API.GuildBattleJoinedShedulesResponse>();
			})
			.Always(() => deferred.Resolve());
		return deferred;
	}
	#endregion

	#region フレンド・ゲスト
	public List<Friend> Friends { get; private set; } = new List<Friend>();

	public List<Guest> Guests { get; private set; } = new List<Guest>();

	public void PrepareFriends(API.FriendsResponse response) {
		Friends = response.Friends.Select(friend => new Friend(friend)).ToList();
	}

	/// <summary>
	/// フレンドを取り直す
	/// </summary>
	public Promise PrepareFriends() {
		var deferred = new Deferred();
		API.Requester.StartWith(new API.FriendsRequest())
			.Done(res => {
				PrepareFriends((API.FriendsResponse)res);
				deferred.Resolve();
			})
			.Fail(() => deferred.Reject());
		return deferred;
	}

	public void PrepareGuests(API.GuestsResponse response) {
		Guests = response.Guests.Select(guest => new Guest(guest)).ToList();
	}

	/// <summary>
	/// ゲストを取り直す
	/// </summary>
	public Promise PrepareGuests() {
		var deferred = new Deferred();
		API.Requester.StartWith(new API.GuestsRequest())
			.Done(res => {
				PrepareGuests((API.GuestsResponse)res);
				deferred.Resolve();
			})
			.Fail(() => deferred.Reject());
		return deferred;
	}

	public void AddGuestsFromResponse(API.GuestsResponse response) {
		foreach (var guest in response.Guests) {
			if (Guests.All(_guest => _guest.Id != guest.Id)) {
				Guests.Add(new Guest(guest));
			}
		}
	}
	#endregion

	#region チャット
	/// <summary>
	/// フォローしているトピック (並び位置 → トピック)
	/// </summary>
	public Dictionary<int, UserTopic> UserTopicMap { get; private set; } = new Dictionary<int, UserTopic>();

	public void PrepareUserTopic(API.UserTopicListResponse response) {
		UserTopicMap = new Dictionary<int, UserTopic>();
		if (response == null) {
			return;
		}
		foreach (var userTopic in response.UserTopics) {
			UserTopicMap[userTopic.Index] = new UserTopic(userTopic);
		}
	}
	#endregion

	#region バッジ・通知
	public Badge Badge { get; private set; }

	/// <summary>
	/// 端末に予約する通知 (キー → 通知)
	/// </summary>
	public Dictionary<string, API.NotificationResponse> LocalNotifications { get; private set; } = new Dictionary<string, API.NotificationResponse>();

	public void PrepareBadge(API.CommonResponse response) {
		var badge = response.Badge;
		if (badge == null) {
			return;
		}
		Badge = new Badge(
			badge.IsNewInformation,
			badge.IsNotifyMission,
			badge.NewFriendApplicationCount,
			badge.FriendApplicationCheckedAt,
			badge.PresentCount,
			badge.CanGachaFree,
			badge.NewGuildMemberCount,
			badge.GuildMemberCheckedAt,
			badge.NewGuildSubscriptionCount,
			badge.GuildSubscriptionCheckedAt,
			badge.NewGuildInvitationCount,
			badge.GuildInvitationCheckedAt,
			badge.StartDashAchievementCount,
			badge.EnableGachaIds ?? new List<object>(),
			badge.FreeReleasedGacha);
	}

	/// <summary>
	/// スタミナ回復などの通知 (設定で切ったものは除く)
	/// </summary>
	public void PrepareLocalNotifications(API.CommonResponse response) {
		if (response.Notifications == null) {
			return;
		}
		var configuration = Player != null ? Player.Configuration : null;
		LocalNotifications = new Dictionary<string, API.NotificationResponse>();
		foreach (var notification in response.Notifications) {
			if (configuration != null) {
				if (notification.Key == "stamina" && !configuration.StaminaNotification) {
					continue;
				}
				if (notification.Key == "pool" && !configuration.PoolNotification) {
					continue;
				}
			}
			LocalNotifications[notification.Key] = notification;
		}
	}
	#endregion

	#region プレゼント
	public List<Present> Presents { get; private set; } = new List<Present>();

	public List<Present> PresentReceivedHistories { get; private set; } = new List<Present>();

	public void PrepareNotice(API.PresentListResponse response) {
		Presents = response.Presents.Select(present => new Present(present)).ToList();
		PresentReceivedHistories = response.PresentReceivedHistories.Select(present => new Present(present)).ToList();
	}

	/// <summary>
	/// ログインボーナスをプレゼントボックスに送ったことを一覧を取り直すまで示す
	/// </summary>
	public void AddDummyPresent() {
		if (!Presents.Any(present => present.IsDummy)) {
			Presents.Insert(0, Present.Dummy);
		}
	}
	#endregion

	#region ログインボーナス
	/// <summary>
	/// まだ見せていないログインボーナス
	/// </summary>
	public List<LoginBonusItem> LoginBonusItemList { get; private set; } = new List<LoginBonusItem>();

	/// <summary>
	/// ログインボーナスの購入ができる
	/// </summary>
	public bool BuyablePurchaseLoginBonusItem { get; private set; }

	/// <summary>
	/// ログインボーナスを確認する (前に確認した後の分だけ受け取る、失敗しても先に進む)
	/// </summary>
	public Promise CheckLoginBonus() {
		var deferred = new Deferred();
		API.Requester.StartWith(new API.LoginBonusRequest())
			.Done(res => {
				var response = (API.LoginBonusResponse)res;
				BuyablePurchaseLoginBonusItem = response.BuyableLoginBonusItem;
				var prefs = Singleton<PrefsUtil>.Instance;
				if (response.CheckedAt > prefs.GetInt(CHECKED_AT_KEY, 0)) {
					LoginBonusItemList = response.LoginBonuses.Select(bonus => new LoginBonusItem(bonus)).ToList();
					prefs.Set(CHECKED_AT_KEY, response.CheckedAt);
					prefs.Save();
				}
			})
			.Always(() => deferred.Resolve());
		return deferred;
	}

	public bool HasLoginBonus() {
		return LoginBonusItemList.Count > 0;
	}

	/// <summary>
	/// まだ見せていないログインボーナスを取り出す (無ければ null)
	/// </summary>
	public List<LoginBonusItem> PopLoginBonusItemList() {
		if (!HasLoginBonus()) {
			return null;
		}
		var list = LoginBonusItemList;
		LoginBonusItemList = new List<LoginBonusItem>();
		return list;
	}

	public void UpdateBuyablePurchaseLoginBonusItem(bool buyable) {
		BuyablePurchaseLoginBonusItem = buyable;
	}
	#endregion

	#region プールボーナス
	public PoolBonus PoolBonus { get; private set; }

	public void PreparePoolBonus(API.PoolBonusResponse response) {
		PoolBonus = new PoolBonus(response.ReceivedAt, response.MotionType, response.CollectZeruByLevel, response.TillNextLevel, response.Level);
	}

	public void PreparePoolBonus(API.ReceivePoolBonusResponse response) {
		PoolBonus = new PoolBonus(response.ReceivedAt, response.MotionType, response.CollectZeruByLevel, response.TillNextLevel, response.Level);
	}
	#endregion

	#region マイページ
	public List<Banner> Banners { get; private set; } = new List<Banner>();

	/// <summary>
	/// 期間中のマイページの演出
	/// </summary>
	public string MyPageAnimationAssetName { get; private set; }
	public DateTime MyPageAnimationBeginAt { get; private set; }
	public DateTime MyPageAnimationEndAt { get; private set; }

	/// <summary>
	/// 期間中のマイページの BGM
	/// </summary>
	public string MyPageBgmName { get; private set; }
	public string MyPageBgmAssetName { get; private set; }
	public DateTime MyPageBgmBeginAt { get; private set; }
	public DateTime MyPageBgmEndAt { get; private set; }

	/// <summary>
	/// 図鑑 (内容の種類 → 持ったことのあるもの)
	/// </summary>
	public Dictionary<int, API.UserAlbumResponse> AlbumMap { get; private set; } = new Dictionary<int, API.UserAlbumResponse>();

	public void PrepareBanners(API.BannerListResponse response) {
		Banners = response == null ? new List<Banner>() : response.Banners.Select(banner => new Banner(banner)).ToList();
	}

	public void PrepareMyPageAnimaiton(API.MypageAnimationAssetNameResponse response) {
		MyPageAnimationAssetName = response.AssetName;
		MyPageAnimationBeginAt = TimeTools.TimeAt(response.BeginAt);
		MyPageAnimationEndAt = TimeTools.TimeAt(response.EndAt);
	}

	public void PrepareMyPageBgm(API.MypageSpecialBgmResponse response) {
		MyPageBgmName = response.Name;
		MyPageBgmAssetName = response.AssetName;
		MyPageBgmBeginAt = TimeTools.TimeAt(response.BeginAt);
		MyPageBgmEndAt = TimeTools.TimeAt(response.EndAt);
	}

	/// <summary>
	/// マイページの演出の期間中か
	/// </summary>
	public bool IsEventAnimationEnable() {
		if (string.IsNullOrEmpty(MyPageAnimationAssetName)) {
			return false;
		}
		var now = TimeTools.NowServerTime;
		return MyPageAnimationBeginAt <= now && now < MyPageAnimationEndAt;
	}

	public void PrepareAlbumMap(API.AlbumInfosResponse response) {
		AlbumMap = response.Albums.ToDictionary(album => album.ContentTypeId);
	}
	#endregion
}
