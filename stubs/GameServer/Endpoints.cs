// Stand-in for the game server: the endpoint short codes of the game's EndpointNameConverter table.
using System.Collections.Generic;

namespace GameServer
{
	static class Endpoints
	{
		static readonly Dictionary<string, string> Codes = new Dictionary<string, string> {
			{ "album_infos", "a" }, { "apply_missions", "fl" }, { "archived_story_list", "b" }, { "asset_infos", "c" },
			{ "available_bg_music_items", "fd" }, { "available_stamps", "ds" }, { "banner_list", "dj" },
			{ "battle_consts", "du" }, { "battle_detail_informations", "dv" }, { "battle_informations", "dw" },
			{ "battle_parties", "dx" }, { "battle_result", "dy" }, { "battle_start", "dz" }, { "battle_use_ability", "ea" },
			{ "boutique_page", "fm" }, { "campaign_list", "d" }, { "check_migration", "e" }, { "choice_realm", "f" },
			{ "common", "g" }, { "composite_unit", "h" }, { "cure_battle_point", "eb" }, { "cure_stamina", "i" },
			{ "delivery_event_summary", "dq" }, { "delivery_gacha_detail", "dr" }, { "event_delivery_bonuses", "dn" },
			{ "event_list", "db" }, { "event_pickup_bonuses", "di" }, { "event_point_bonuses", "dc" },
			{ "event_ranking_bonus_ranges", "fe" }, { "event_ranking_bonuses", "dd" }, { "event_rankings", "de" },
			{ "event_self_rankings", "df" }, { "event_user_delivery_status", "dm" }, { "event_user_status", "dh" },
			{ "evolution_unit", "j" }, { "execute_delivery", "do" }, { "execute_fukubukuro", "er" }, { "execute_gacha", "k" },
			{ "execute_item_trade", "l" }, { "fetch_album_detail", "cw" }, { "fetch_all_units", "cx" },
			{ "fetch_battles", "ec" }, { "fetch_fukubukuros", "es" }, { "fetch_guerrilla_table", "m" },
			{ "fetch_parties", "cy" }, { "fetch_regalia_consts", "et" }, { "fetch_regalias", "eu" },
			{ "fetch_simple_message_paragraph", "n" }, { "fetch_topics", "o" }, { "follow_topic", "p" },
			{ "friend_my_applications", "q" }, { "friend_pending_applications", "r" }, { "friends", "s" },
			{ "gacha_detail", "t" }, { "gacha_info", "u" }, { "gacha_ticket_info", "ff" }, { "guests", "v" },
			{ "guild_all_info", "w" }, { "guild_art_list", "ed" }, { "guild_ban_member", "x" },
			{ "guild_battle_ability_items", "ee" }, { "guild_battle_ability_list", "ef" }, { "guild_battle_bonus_list", "eg" },
			{ "guild_battle_history", "eh" }, { "guild_battle_schedule", "ei" }, { "guild_battle_settings", "ej" },
			{ "guild_cancel_subscription", "y" }, { "guild_change_master", "z" }, { "guild_create", "aa" },
			{ "guild_detail", "ab" }, { "guild_grant_sub_master", "ac" }, { "guild_invitation_list", "ad" },
			{ "guild_member_dropout", "ae" }, { "guild_members", "af" }, { "guild_scout", "ag" },
			{ "guild_scout_consume", "ah" }, { "guild_scout_list", "ai" }, { "guild_status", "aj" },
			{ "guild_subscription", "ak" }, { "guild_subscription_consume", "al" }, { "guild_subscription_list", "am" },
			{ "guild_subscription_list_for_player", "an" }, { "guild_subscription_without_auth", "ao" },
			{ "guild_update_setting", "ap" }, { "information_banner_list", "da" }, { "invest", "aq" }, { "item_list", "ar" },
			{ "item_trade_list", "as" }, { "item_trade_page_info", "at" }, { "login", "au" }, { "login_bonus", "av" },
			{ "migrate_with_code", "aw" }, { "mission_apply", "ax" }, { "mission_list", "ay" }, { "multi_quest_start", "dk" },
			{ "multi_room_create", "dl" }, { "multi_room_list", "az" }, { "multi_unit_list", "ba" }, { "mute_topics", "bb" },
			{ "mypage_animation_asset_name", "dt" }, { "mypage_special_bgm", "fg" }, { "player_degree_list", "fh" },
			{ "player_detail", "bc" }, { "player_information", "bd" }, { "pool_bonus", "be" }, { "post_battle_message", "ek" },
			{ "post_stamp", "bf" }, { "post_text_message", "bg" }, { "present_list", "bh" }, { "purchase", "bi" },
			{ "purchase_info", "bj" }, { "purchase_validate", "cu" }, { "quest_infos", "fp" }, { "quest_result", "bk" },
			{ "quest_resume", "bl" }, { "quest_retry", "bm" }, { "quest_start", "bn" }, { "raise_upper_limit", "bo" },
			{ "read_delivery_story", "dp" }, { "read_story", "bp" }, { "read_tips", "bq" }, { "receive_assist_bonus", "br" },
			{ "receive_pool_bonus", "bs" }, { "receive_presents", "bt" }, { "regalia_composite", "ev" },
			{ "regalia_equip", "ew" }, { "regalia_evolution", "ex" }, { "regalia_evolve_simulate", "ey" },
			{ "regalia_expire_new_badge", "ez" }, { "regalia_favorite", "fa" }, { "regalia_sell", "fb" },
			{ "regalia_unlock", "fc" }, { "save_battle_party", "el" }, { "save_dressup", "bu" },
			{ "save_favorite_units", "bv" }, { "save_guild_arts", "em" }, { "save_guild_battle_ability", "en" },
			{ "save_guild_battle_settings", "eo" }, { "save_partner", "bw" }, { "save_party", "bx" }, { "save_password", "by" },
			{ "save_player_degree", "fi" }, { "search_guilds", "bz" }, { "search_player", "ca" },
			{ "search_recommended_guilds", "cb" }, { "sell_units", "cc" }, { "set_favorite_stamp", "fo" }, { "sign_up", "cd" },
			{ "stage_score_bonuses", "fj" }, { "stage_score_rankings", "fk" }, { "start_dash_achievement_list", "ce" },
			{ "system_voice_list", "ep" }, { "topic_list", "cf" }, { "tutorial_current", "cg" }, { "tutorial_update", "ch" },
			{ "unlock_released_story", "fn" }, { "update_chat_unit", "ci" }, { "update_configuration", "cj" },
			{ "update_device_token", "cz" }, { "update_friend_badge", "ck" }, { "update_friends", "cl" },
			{ "update_information_badge", "cm" }, { "update_player_information", "cn" }, { "update_player_unit", "eq" },
			{ "use_player_item", "cv" }, { "use_unit_exceed_limit_item", "co" }, { "use_unlock_partner_item", "cp" },
			{ "use_unlock_quest_item", "cq" }, { "user_topic_list", "cr" }, { "waiting_user", "cs" },
			{ "watched_unit_new_badge", "ct" },
		};

		static readonly Dictionary<string, string> Names = new Dictionary<string, string>();

		static Endpoints() {
			foreach (var entry in Codes) {
				Names[entry.Value] = entry.Key;
			}
		}

		public static string Name(string code) {
			string name;
			return Names.TryGetValue(code, out name) ? name : null;
		}
	}
}
