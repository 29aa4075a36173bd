/*
 * Turns a snake_case name into a new, empty response object and holds the plumbing that every such
 * object shares. Create picks the type from the name and falls back to a plain Response for any
 * name it does not list. The object has no data until FromHash runs; the base version stores the
 * given dictionary in Hash, and overrides can read their own fields from it. Two static delegates,
 * assigned from outside this class, are shared by all instances: WillFetchMaster passes a name to
 * onWillFetchMaster, and LoadFromMaster asks onLoadFromMaster for a string by name and id.
 * GenerateIntArrayFromHash turns a decoded list of boxed ints into a List<int>.
 */
using System.Collections.Generic;

namespace API
{
	/// <summary>
	/// Base of every type Create returns, and also the fallback result for names it does not know.
	/// It keeps the decoded dictionary in Hash and gives subclasses the master-data hooks and the
	/// list converter. The two delegates are static fields of this class, so one assignment changes
	/// the behaviour of every instance and every subclass at once.
	/// </summary>
	public class Response
	{
		/// <summary>
		/// Hook that WillFetchMaster calls with the name it receives. It is static and shared, so
		/// all instances use the same delegate. While it is null, WillFetchMaster does nothing, so
		/// any code that relies on the notification must assign it before a response calls
		/// WillFetchMaster. It is a plain field rather than an event, so outside code can replace
		/// it with = or add handlers with +=.
		/// </summary>
		public static System.Action<string> onWillFetchMaster = null;
		/// <summary>
		/// Lookup hook that LoadFromMaster uses: it takes a name and an integer id and returns a
		/// string. While it is null, LoadFromMaster returns string.Empty without calling anything.
		/// Callers therefore cannot tell an unassigned hook from one that returns an empty string.
		/// </summary>
		public static System.Func<string, int, string> onLoadFromMaster = null;
		
		/// <summary>
		/// Protected, so code outside the class hierarchy cannot write new Response() and must go
		/// through Create. Subclasses can still chain to it from their own constructors. Create may
		/// call it directly because it is a member of this class.
		/// </summary>
		protected Response() {}
		
		/// <summary>
		/// Maps a name to a freshly allocated, unfilled instance. Repeated calls with the same name
		/// always give separate objects. The match is exact and case-sensitive, so "Ability" or
		/// "ability " (with a trailing space) gets the plain Response. For example,
		/// Create("gacha_rate") returns a new GachaRateResponse with Hash still null, and the
		/// caller fills it by passing the decoded dictionary to FromHash.
		/// </summary>
		public static Response Create(string name) {
			// Each case label must be unique, because a duplicate string label is a compile error.
			// Adding a name that is already present therefore fails to build rather than silently
			// shadowing the first case. The labels are kept in alphabetical order. The language
			// does not require this, but it makes duplicates and the right place for a new entry
			// easy to find. Every type constructed here must be convertible to Response, or the
			// return does not compile.
			switch (name) {
					// Each key is the lower-case snake_case form of the type name minus
					// "Response", so "ability" gives AbilityResponse and "acquire_item" gives
					// AcquireItemResponse. A new response type needs its own case here, or Create
					// quietly hands back a plain Response for its name.
					case "ability":
						return new AbilityResponse();
					case "acquire_item":
						return new AcquireItemResponse();
					case "ailment":
						return new AilmentResponse();
					case "ailment_resistance_data":
						return new AilmentResistanceDataResponse();
					case "album_infos":
						return new AlbumInfosResponse();
					case "apply_missions":
						return new ApplyMissionsResponse();
					case "archived_story":
						return new ArchivedStoryResponse();
					case "archived_story_list":
						return new ArchivedStoryListResponse();
					case "area_clear_bonus":
						return new AreaClearBonusResponse();
					case "area_master_data":
						return new AreaMasterDataResponse();
					case "asset_info":
						return new AssetInfoResponse();
					case "asset_infos":
						return new AssetInfosResponse();
					case "available_bg_music_items":
						return new AvailableBgMusicItemsResponse();
					case "available_stamps":
						return new AvailableStampsResponse();
					case "badge":
						return new BadgeResponse();
					case "ball_lineup":
						return new BallLineupResponse();
					case "balloon":
						return new BalloonResponse();
					case "banner":
						return new BannerResponse();
					case "banner_list":
						return new BannerListResponse();
					case "base_effect":
						return new BaseEffectResponse();
					case "battle_base_effect_result":
						return new BattleBaseEffectResultResponse();
					case "battle_configuration":
						return new BattleConfigurationResponse();
					case "battle_consts":
						return new BattleConstsResponse();
					case "battle_consts_bp_data":
						return new BattleConstsBpDataResponse();
					case "battle_consts_resources_data":
						return new BattleConstsResourcesDataResponse();
					case "battle_contribution_point_result":
						return new BattleContributionPointResultResponse();
					case "battle_defense_exp_result":
						return new BattleDefenseExpResultResponse();
					case "battle_detail_arts":
						return new BattleDetailArtsResponse();
					case "battle_detail_informations":
						return new BattleDetailInformationsResponse();
					case "battle_guild_point_result":
						return new BattleGuildPointResultResponse();
					case "battle_information_base":
						return new BattleInformationBaseResponse();
					case "battle_information_effect":
						return new BattleInformationEffectResponse();
					case "battle_information_guild":
						return new BattleInformationGuildResponse();
					case "battle_information_user_ability":
						return new BattleInformationUserAbilityResponse();
					case "battle_information_user_info":
						return new BattleInformationUserInfoResponse();
					case "battle_informations":
						return new BattleInformationsResponse();
					case "battle_parties":
						return new BattlePartiesResponse();
					case "battle_regulation":
						return new BattleRegulationResponse();
					case "battle_result":
						return new BattleResultResponse();
					case "battle_result_base_information":
						return new BattleResultBaseInformationResponse();
					case "battle_stage":
						return new BattleStageResponse();
					case "battle_start":
						return new BattleStartResponse();
					case "battle_use_ability":
						return new BattleUseAbilityResponse();
					case "before_unit_status":
						return new BeforeUnitStatusResponse();
					case "boutique_page":
						return new BoutiquePageResponse();
					case "campaign_list":
						return new CampaignListResponse();
					case "chapter_master_data":
						return new ChapterMasterDataResponse();
					case "chara_emotion":
						return new CharaEmotionResponse();
					case "chara_label":
						return new CharaLabelResponse();
					case "chara_position":
						return new CharaPositionResponse();
					case "chara_status":
						return new CharaStatusResponse();
					case "check_migration":
						return new CheckMigrationResponse();
					case "choice_realm":
						return new ChoiceRealmResponse();
					case "combo_bonus":
						return new ComboBonusResponse();
					// The "common" key follows the same rule as the others and gets no special
					// handling; its position only reflects the alphabetical order.
					case "common":
						return new CommonResponse();
					case "composite_unit":
						return new CompositeUnitResponse();
					case "configuration":
						return new ConfigurationResponse();
					case "cure_battle_point":
						return new CureBattlePointResponse();
					case "cure_stamina":
						return new CureStaminaResponse();
					case "degree":
						return new DegreeResponse();
					case "delivery_event_point_result":
						return new DeliveryEventPointResultResponse();
					case "delivery_event_summary":
						return new DeliveryEventSummaryResponse();
					case "delivery_gacha_detail":
						return new DeliveryGachaDetailResponse();
					case "delivery_lineup":
						return new DeliveryLineupResponse();
					case "delivery_result":
						return new DeliveryResultResponse();
					case "drop_item":
						return new DropItemResponse();
					case "event":
						return new EventResponse();
					case "event_cycle_term":
						return new EventCycleTermResponse();
					case "event_delivery_bonuses":
						return new EventDeliveryBonusesResponse();
					case "event_list":
						return new EventListResponse();
					case "event_pickup_bonuses":
						return new EventPickupBonusesResponse();
					case "event_point_bonuses":
						return new EventPointBonusesResponse();
					case "event_point_result":
						return new EventPointResultResponse();
					case "event_ranking_bonus_ranges":
						return new EventRankingBonusRangesResponse();
					case "event_ranking_bonuses":
						return new EventRankingBonusesResponse();
					case "event_rankings":
						return new EventRankingsResponse();
					case "event_self_rankings":
						return new EventSelfRankingsResponse();
					case "event_story":
						return new EventStoryResponse();
					case "event_user_delivery_status":
						return new EventUserDeliveryStatusResponse();
					case "event_user_status":
						return new EventUserStatusResponse();
					case "evolution_map":
						return new EvolutionMapResponse();
					case "evolution_unit":
						return new EvolutionUnitResponse();
					case "execute_delivery":
						return new ExecuteDeliveryResponse();
					case "execute_fukubukuro":
						return new ExecuteFukubukuroResponse();
					case "execute_gacha":
						return new ExecuteGachaResponse();
					case "execute_item_trade":
						return new ExecuteItemTradeResponse();
					case "fetch_album_detail":
						return new FetchAlbumDetailResponse();
					case "fetch_all_units":
						return new FetchAllUnitsResponse();
					case "fetch_battle_def_level":
						return new FetchBattleDefLevelResponse();
					case "fetch_battle_effects":
						return new FetchBattleEffectsResponse();
					case "fetch_battle_fever":
						return new FetchBattleFeverResponse();
					case "fetch_battle_gp":
						return new FetchBattleGpResponse();
					case "fetch_battle_guild_abilitiy":
						return new FetchBattleGuildAbilitiyResponse();
					case "fetch_battle_log":
						return new FetchBattleLogResponse();
					case "fetch_battle_member_ability":
						return new FetchBattleMemberAbilityResponse();
					case "fetch_battle_member_attack":
						return new FetchBattleMemberAttackResponse();
					case "fetch_battle_occupation_bonus":
						return new FetchBattleOccupationBonusResponse();
					case "fetch_battle_user_ability":
						return new FetchBattleUserAbilityResponse();
					case "fetch_battles":
						return new FetchBattlesResponse();
					case "fetch_fukubukuros":
						return new FetchFukubukurosResponse();
					case "fetch_guerrilla_table":
						return new FetchGuerrillaTableResponse();
					case "fetch_parties":
						return new FetchPartiesResponse();
					case "fetch_regalia_consts":
						return new FetchRegaliaConstsResponse();
					case "fetch_regalias":
						return new FetchRegaliasResponse();
					case "fetch_simple_message_paragraph":
						return new FetchSimpleMessageParagraphResponse();
					case "fetch_topics":
						return new FetchTopicsResponse();
					case "filter_data":
						return new FilterDataResponse();
					case "follow_topic":
						return new FollowTopicResponse();
					case "friend":
						return new FriendResponse();
					case "friend_application":
						return new FriendApplicationResponse();
					case "friend_my_applications":
						return new FriendMyApplicationsResponse();
					case "friend_pending_applications":
						return new FriendPendingApplicationsResponse();
					case "friends":
						return new FriendsResponse();
					case "fukubukuro":
						return new FukubukuroResponse();
					case "fukubukuro_item":
						return new FukubukuroItemResponse();
					case "fukubukuro_item_reward":
						return new FukubukuroItemRewardResponse();
					case "gacha":
						return new GachaResponse();
					case "gacha_badge_info":
						return new GachaBadgeInfoResponse();
					case "gacha_campaign":
						return new GachaCampaignResponse();
					case "gacha_detail":
						return new GachaDetailResponse();
					case "gacha_info":
						return new GachaInfoResponse();
					case "gacha_interface":
						return new GachaInterfaceResponse();
					case "gacha_rate":
						return new GachaRateResponse();
					case "gacha_result":
						return new GachaResultResponse();
					case "gacha_ticket_info":
						return new GachaTicketInfoResponse();
					case "guerrilla_table":
						return new GuerrillaTableResponse();
					case "guerrilla_table_element":
						return new GuerrillaTableElementResponse();
					case "guest":
						return new GuestResponse();
					case "guests":
						return new GuestsResponse();
					case "guild":
						return new GuildResponse();
					case "guild_all_info":
						return new GuildAllInfoResponse();
					case "guild_art":
						return new GuildArtResponse();
					case "guild_art_list":
						return new GuildArtListResponse();
					case "guild_ban_member":
						return new GuildBanMemberResponse();
					case "guild_battle_ability_info":
						return new GuildBattleAbilityInfoResponse();
					case "guild_battle_ability_items":
						return new GuildBattleAbilityItemsResponse();
					case "guild_battle_ability_list":
						return new GuildBattleAbilityListResponse();
					case "guild_battle_ability_master_data":
						return new GuildBattleAbilityMasterDataResponse();
					case "guild_battle_base_effect":
						return new GuildBattleBaseEffectResponse();
					case "guild_battle_bonus":
						return new GuildBattleBonusResponse();
					case "guild_battle_bonus_list":
						return new GuildBattleBonusListResponse();
					case "guild_battle_bonus_master_data":
						return new GuildBattleBonusMasterDataResponse();
					case "guild_battle_field":
						return new GuildBattleFieldResponse();
					case "guild_battle_history":
						return new GuildBattleHistoryResponse();
					case "guild_battle_history_data":
						return new GuildBattleHistoryDataResponse();
					case "guild_battle_history_guild_data":
						return new GuildBattleHistoryGuildDataResponse();
					case "guild_battle_joined_shedules":
						return new GuildBattleJoinedShedulesResponse();
					case "guild_battle_result":
						return new GuildBattleResultResponse();
					case "guild_battle_schedule":
						return new GuildBattleScheduleResponse();
					case "guild_battle_settings":
						return new GuildBattleSettingsResponse();
					case "guild_battle_successive_bonus":
						return new GuildBattleSuccessiveBonusResponse();
					case "guild_battle_successive_bonus_master_data":
						return new GuildBattleSuccessiveBonusMasterDataResponse();
					case "guild_battle_weekly_bonus":
						return new GuildBattleWeeklyBonusResponse();
					case "guild_battle_weekly_bonus_master_data":
						return new GuildBattleWeeklyBonusMasterDataResponse();
					case "guild_cancel_subscription":
						return new GuildCancelSubscriptionResponse();
					case "guild_change_master":
						return new GuildChangeMasterResponse();
					case "guild_create":
						return new GuildCreateResponse();
					case "guild_detail":
						return new GuildDetailResponse();
					case "guild_facility":
						return new GuildFacilityResponse();
					case "guild_facility_master":
						return new GuildFacilityMasterResponse();
					case "guild_grant_sub_master":
						return new GuildGrantSubMasterResponse();
					case "guild_invitation_information":
						return new GuildInvitationInformationResponse();
					case "guild_invitation_list":
						return new GuildInvitationListResponse();
					case "guild_member":
						return new GuildMemberResponse();
					case "guild_member_dropout":
						return new GuildMemberDropoutResponse();
					case "guild_members":
						return new GuildMembersResponse();
					case "guild_scout":
						return new GuildScoutResponse();
					case "guild_scout_consume":
						return new GuildScoutConsumeResponse();
					case "guild_scout_list":
						return new GuildScoutListResponse();
					case "guild_status":
						return new GuildStatusResponse();
					case "guild_subscription":
						return new GuildSubscriptionResponse();
					case "guild_subscription_consume":
						return new GuildSubscriptionConsumeResponse();
					case "guild_subscription_information":
						return new GuildSubscriptionInformationResponse();
					case "guild_subscription_list":
						return new GuildSubscriptionListResponse();
					case "guild_subscription_list_for_player":
						return new GuildSubscriptionListForPlayerResponse();
					case "guild_subscription_without_auth":
						return new GuildSubscriptionWithoutAuthResponse();
					case "guild_update_setting":
						return new GuildUpdateSettingResponse();
					case "id_count_object":
						return new IdCountObjectResponse();
					case "information":
						return new InformationResponse();
					case "information_banner":
						return new InformationBannerResponse();
					case "information_banner_list":
						return new InformationBannerListResponse();
					case "invest":
						return new InvestResponse();
					case "item":
						return new ItemResponse();
					case "item_gacha_result":
						return new ItemGachaResultResponse();
					case "item_info":
						return new ItemInfoResponse();
					case "item_key":
						return new ItemKeyResponse();
					case "item_list":
						return new ItemListResponse();
					case "item_master":
						return new ItemMasterResponse();
					case "item_master_data":
						return new ItemMasterDataResponse();
					case "item_trade":
						return new ItemTradeResponse();
					case "item_trade_list":
						return new ItemTradeListResponse();
					case "item_trade_page":
						return new ItemTradePageResponse();
					case "item_trade_page_info":
						return new ItemTradePageInfoResponse();
					case "leader_skill":
						return new LeaderSkillResponse();
					case "login":
						return new LoginResponse();
					case "login_bonus":
						return new LoginBonusResponse();
					case "login_bonus_campaign":
						return new LoginBonusCampaignResponse();
					case "login_bonus_item":
						return new LoginBonusItemResponse();
					case "login_bonus_item_master":
						return new LoginBonusItemMasterResponse();
					case "login_bonus_story":
						return new LoginBonusStoryResponse();
					case "luna_stone":
						return new LunaStoneResponse();
					case "luna_stone_campaign":
						return new LunaStoneCampaignResponse();
					case "migrate_with_code":
						return new MigrateWithCodeResponse();
					case "min_max_gauge":
						return new MinMaxGaugeResponse();
					case "mission":
						return new MissionResponse();
					case "mission_apply":
						return new MissionApplyResponse();
					case "mission_list":
						return new MissionListResponse();
					case "monster_master_data":
						return new MonsterMasterDataResponse();
					case "monster_motion":
						return new MonsterMotionResponse();
					case "multi_quest_start":
						return new MultiQuestStartResponse();
					case "multi_result":
						return new MultiResultResponse();
					case "multi_room":
						return new MultiRoomResponse();
					case "multi_room_create":
						return new MultiRoomCreateResponse();
					case "multi_room_list":
						return new MultiRoomListResponse();
					case "multi_unit_list":
						return new MultiUnitListResponse();
					case "multi_user":
						return new MultiUserResponse();
					case "mute_topics":
						return new MuteTopicsResponse();
					case "mypage_animation_asset_name":
						return new MypageAnimationAssetNameResponse();
					case "mypage_special_bgm":
						return new MypageSpecialBgmResponse();
					case "navigator":
						return new NavigatorResponse();
					case "non_player_character":
						return new NonPlayerCharacterResponse();
					case "notification":
						return new NotificationResponse();
					case "party":
						return new PartyResponse();
					case "party_unit":
						return new PartyUnitResponse();
					case "pickup_bonus":
						return new PickupBonusResponse();
					case "play_area_condition":
						return new PlayAreaConditionResponse();
					case "play_area_condition_requirements":
						return new PlayAreaConditionRequirementsResponse();
					case "play_area_condition_unlock":
						return new PlayAreaConditionUnlockResponse();
					case "play_stage_condition":
						return new PlayStageConditionResponse();
					case "play_stage_condition_requirements":
						return new PlayStageConditionRequirementsResponse();
					case "player_degree_list":
						return new PlayerDegreeListResponse();
					case "player_detail":
						return new PlayerDetailResponse();
					case "player_information":
						return new PlayerInformationResponse();
					case "point_bonus":
						return new PointBonusResponse();
					case "pool_bonus":
						return new PoolBonusResponse();
					case "post_battle_message":
						return new PostBattleMessageResponse();
					case "post_stamp":
						return new PostStampResponse();
					case "post_text_message":
						return new PostTextMessageResponse();
					case "present":
						return new PresentResponse();
					case "present_list":
						return new PresentListResponse();
					case "purchase":
						return new PurchaseResponse();
					case "purchase_info":
						return new PurchaseInfoResponse();
					case "purchase_validate":
						return new PurchaseValidateResponse();
					case "quest_campaign":
						return new QuestCampaignResponse();
					case "quest_enemy":
						return new QuestEnemyResponse();
					case "quest_info_monster":
						return new QuestInfoMonsterResponse();
					case "quest_info_quest":
						return new QuestInfoQuestResponse();
					case "quest_info_reward_item":
						return new QuestInfoRewardItemResponse();
					case "quest_infos":
						return new QuestInfosResponse();
					case "quest_master_data":
						return new QuestMasterDataResponse();
					case "quest_result":
						return new QuestResultResponse();
					case "quest_resume":
						return new QuestResumeResponse();
					case "quest_retry":
						return new QuestRetryResponse();
					case "quest_score":
						return new QuestScoreResponse();
					case "quest_score_basic_bonus":
						return new QuestScoreBasicBonusResponse();
					case "quest_score_special_bonus":
						return new QuestScoreSpecialBonusResponse();
					case "quest_start":
						return new QuestStartResponse();
					case "raise_upper_limit":
						return new RaiseUpperLimitResponse();
					case "ranking":
						return new RankingResponse();
					case "ranking_bonus":
						return new RankingBonusResponse();
					case "ranking_bonus_range":
						return new RankingBonusRangeResponse();
					case "ranking_point":
						return new RankingPointResponse();
					case "read_delivery_story":
						return new ReadDeliveryStoryResponse();
					case "read_story":
						return new ReadStoryResponse();
					case "read_tips":
						return new ReadTipsResponse();
					case "receive_assist_bonus":
						return new ReceiveAssistBonusResponse();
					case "receive_pool_bonus":
						return new ReceivePoolBonusResponse();
					case "receive_presents":
						return new ReceivePresentsResponse();
					case "regalia":
						return new RegaliaResponse();
					case "regalia_composite":
						return new RegaliaCompositeResponse();
					case "regalia_detail_data":
						return new RegaliaDetailDataResponse();
					case "regalia_effect":
						return new RegaliaEffectResponse();
					case "regalia_effect_master_data":
						return new RegaliaEffectMasterDataResponse();
					case "regalia_equip":
						return new RegaliaEquipResponse();
					case "regalia_evolution":
						return new RegaliaEvolutionResponse();
					case "regalia_evolution_map":
						return new RegaliaEvolutionMapResponse();
					case "regalia_evolve_simulate":
						return new RegaliaEvolveSimulateResponse();
					case "regalia_expire_new_badge":
						return new RegaliaExpireNewBadgeResponse();
					case "regalia_favorite":
						return new RegaliaFavoriteResponse();
					case "regalia_master_data":
						return new RegaliaMasterDataResponse();
					case "regalia_quality_type":
						return new RegaliaQualityTypeResponse();
					case "regalia_rarity":
						return new RegaliaRarityResponse();
					case "regalia_sell":
						return new RegaliaSellResponse();
					case "regalia_sub_effect":
						return new RegaliaSubEffectResponse();
					case "regalia_unlock":
						return new RegaliaUnlockResponse();
					case "reward_item":
						return new RewardItemResponse();
					case "room_user":
						return new RoomUserResponse();
					case "save_battle_party":
						return new SaveBattlePartyResponse();
					case "save_dressup":
						return new SaveDressupResponse();
					case "save_favorite_units":
						return new SaveFavoriteUnitsResponse();
					case "save_guild_arts":
						return new SaveGuildArtsResponse();
					case "save_guild_battle_ability":
						return new SaveGuildBattleAbilityResponse();
					case "save_guild_battle_settings":
						return new SaveGuildBattleSettingsResponse();
					case "save_partner":
						return new SavePartnerResponse();
					case "save_party":
						return new SavePartyResponse();
					case "save_password":
						return new SavePasswordResponse();
					case "save_player_degree":
						return new SavePlayerDegreeResponse();
					case "score_achievement_bonus":
						return new ScoreAchievementBonusResponse();
					case "search_guilds":
						return new SearchGuildsResponse();
					case "search_player":
						return new SearchPlayerResponse();
					case "search_recommended_guilds":
						return new SearchRecommendedGuildsResponse();
					case "sell_units":
						return new SellUnitsResponse();
					case "set_favorite_stamp":
						return new SetFavoriteStampResponse();
					case "sign_up":
						return new SignUpResponse();
					case "simple_message_paragraph":
						return new SimpleMessageParagraphResponse();
					case "stage_master_data":
						return new StageMasterDataResponse();
					case "stage_score_bonuses":
						return new StageScoreBonusesResponse();
					case "stage_score_rankings":
						return new StageScoreRankingsResponse();
					case "start_dash_achievement":
						return new StartDashAchievementResponse();
					case "start_dash_achievement_list":
						return new StartDashAchievementListResponse();
					case "story":
						return new StoryResponse();
					case "story_paragraph":
						return new StoryParagraphResponse();
					case "story_unlock_item_info":
						return new StoryUnlockItemInfoResponse();
					case "story_window":
						return new StoryWindowResponse();
					case "system_voice":
						return new SystemVoiceResponse();
					case "system_voice_list":
						return new SystemVoiceListResponse();
					case "tab":
						return new TabResponse();
					case "tip":
						return new TipResponse();
					case "topic":
						return new TopicResponse();
					case "topic_genre":
						return new TopicGenreResponse();
					case "topic_list":
						return new TopicListResponse();
					case "topic_message":
						return new TopicMessageResponse();
					case "training_campaign":
						return new TrainingCampaignResponse();
					case "tutorial_current":
						return new TutorialCurrentResponse();
					case "tutorial_update":
						return new TutorialUpdateResponse();
					case "unit_ability":
						return new UnitAbilityResponse();
					case "unit_active_skill":
						return new UnitActiveSkillResponse();
					case "unit_dressup":
						return new UnitDressupResponse();
					case "unit_gacha_result":
						return new UnitGachaResultResponse();
					case "unit_master_data":
						return new UnitMasterDataResponse();
					case "unit_restriction":
						return new UnitRestrictionResponse();
					case "unlock_released_story":
						return new UnlockReleasedStoryResponse();
					case "update_chat_unit":
						return new UpdateChatUnitResponse();
					case "update_configuration":
						return new UpdateConfigurationResponse();
					case "update_device_token":
						return new UpdateDeviceTokenResponse();
					case "update_friend_badge":
						return new UpdateFriendBadgeResponse();
					case "update_friend_result":
						return new UpdateFriendResultResponse();
					case "update_friends":
						return new UpdateFriendsResponse();
					case "update_info":
						return new UpdateInfoResponse();
					case "update_information_badge":
						return new UpdateInformationBadgeResponse();
					case "update_player_information":
						return new UpdatePlayerInformationResponse();
					case "update_player_unit":
						return new UpdatePlayerUnitResponse();
					case "use_player_item":
						return new UsePlayerItemResponse();
					case "use_unit_exceed_limit_item":
						return new UseUnitExceedLimitItemResponse();
					case "use_unlock_partner_item":
						return new UseUnlockPartnerItemResponse();
					case "use_unlock_quest_item":
						return new UseUnlockQuestItemResponse();
					case "user":
						return new UserResponse();
					case "user_album":
						return new UserAlbumResponse();
					case "user_area":
						return new UserAreaResponse();
					case "user_bg_music":
						return new UserBgMusicResponse();
					case "user_chapter":
						return new UserChapterResponse();
					case "user_guild_battle_ability":
						return new UserGuildBattleAbilityResponse();
					case "user_stage":
						return new UserStageResponse();
					case "user_stamp":
						return new UserStampResponse();
					case "user_topic":
						return new UserTopicResponse();
					case "user_topic_list":
						return new UserTopicListResponse();
					case "user_unit":
						return new UserUnitResponse();
					case "waiting_user":
						return new WaitingUserResponse();
					case "wallet":
						return new WalletResponse();
					case "watched_unit_new_badge":
						return new WatchedUnitNewBadgeResponse();
					case "wave":
						return new WaveResponse();
					// Last entry in the alphabetical list. A name sorting after it goes below this
					// case and before the closing brace of the switch.
					case "wave_enemy_info":
						return new WaveEnemyInfoResponse();
					}
			// Reached for any name without a case, including the empty string and null. A switch
			// on a null string matches no case label and does not throw, so control falls out of
			// the switch to this line. The result is still usable: calling FromHash on it keeps
			// the raw dictionary in Hash. A caller that needs to know whether the name was
			// recognised must check for the exact Response type, because every returned object is
			// a Response.
			return new Response();
		}
		
		/// <summary>
		/// The dictionary most recently passed to FromHash. It is held by reference, not copied, so
		/// any later change to that dictionary by whoever owns it shows through here. On a new
		/// instance it is null until FromHash runs.
		/// </summary>
		public Dictionary<string, object> Hash {
			get;
			// The private setter keeps writes inside this class, and FromHash is the only place
			// that assigns it. A subclass can therefore set Hash only by calling base.FromHash.
			private set;
		}
		
		/// <summary>
		/// Virtual, so a subclass can read its own values out of hash. An override that does not
		/// call base.FromHash leaves Hash null, or holding whatever an earlier call stored. Each
		/// call replaces the stored reference. Passing null here simply sets Hash to null without
		/// raising an error in the base version.
		/// </summary>
		public virtual void FromHash(Dictionary<string, object> hash) {
			Hash = hash;
		}
		
		/// <summary>
		/// An instance method that uses only static state, so every instance reaches the same hook.
		/// It passes name on unchanged and returns nothing, so the hook's effects are the only
		/// outcome.
		/// </summary>
		public void WillFetchMaster(string name) {
			// The null check turns an unassigned hook into a silent no-op instead of a
			// NullReferenceException, so responses can call this whether or not any listener was
			// set up.
			if (onWillFetchMaster != null) {
				onWillFetchMaster(name);
			}
		}
		
		/// <summary>
		/// Hands the lookup to onLoadFromMaster and returns its result unchanged, which includes
		/// null if the hook returns null. With no hook assigned it returns string.Empty, so the
		/// result is never null in that case. For example, with no hook, LoadFromMaster("item", 5)
		/// returns string.Empty without looking anything up.
		/// </summary>
		public string LoadFromMaster(string name, int id) {
			if (onLoadFromMaster == null) {
				return string.Empty;
			}
			return onLoadFromMaster(name, id);
		}
		
		/// <summary>
		/// Converts a decoded list into a List&lt;int&gt; of the same length and order. For
		/// example, a list holding boxed 4, 7 and 9 gives [4, 7, 9]. An empty list gives an empty
		/// result, and a null data throws NullReferenceException when data.Count is read. The
		/// method touches no instance state.
		/// </summary>
		public List<int> GenerateIntArrayFromHash(List<object> data) {
			// The capacity is set to data.Count up front, so the list is allocated once at its
			// final size and does not grow while it is filled.
			List<int> result = new List<int>(data.Count);
		
			for (int i = 0; i < data.Count; i++) {
				// This is an unboxing cast, so each element must be a boxed int of exactly that
				// type. A boxed long or double throws InvalidCastException even when it holds a
				// small whole number such as 3, and a null element throws NullReferenceException.
				// Whatever decoder builds data must therefore produce int for these values. If an
				// element fails, the exception leaves the method and no partial list is returned.
				result.Add((int)data[i]);
			}
		
			return result;
		}	
	}
}
