using System.Collections.Generic;

/// <summary>
/// 効果音の種類と再生
/// </summary>
public static class SoundEffect {
	public enum Key {
		None,
		EnterLarge,
		EnterSmall,
		Cancel,
		SwipeNormal,
		SwipeAlbum,
		ChangeParty,
		Sell,
		GetItem,
		Stamp,
		Gauge,
		LevelUp,
		RankUp,
		Evolution,
		RegaliaEvolution,
		Victory,
		GameOver,
		BossSE,
		BeatC,
		FootStepA,
		SphereMax,
		Explode,
		OpenDoor,
		ActivateTv,
		Patolamp,
		CloseUpUnit,
		CollectEnegey,
		CollectEnegey2,
		StartGear,
		SpinGear,
		LoopGear,
		FallGear,
		LandingGear,
		EngageGear,
		IconFlick,
		IconFlickUR,
		Gacha01,
		Gacha02,
		Gacha03,
		Gacha04,
		Gacha05,
		Gacha06,
		GachaJingle2,
		GACHA_JINGLE_04B,
		GACHA_JINGLE_05,
		GuildBattleAbility,
		GuildBattleFever,
		GuildBattleFinish,
		GuildBattleOccupation,
		GuildBattleOccupationBalls,
		GuildBattleResult,
		GuildBattleTimeup,
	}

	private static readonly string SE_PATH_FORMAT = "Sounds/Se/{0}";

	/// <summary>
	/// 種類ごとの効果音アセット
	/// </summary>
	public static readonly Dictionary<Key, string> AssetMap = CreateAssetMap();

	private static Dictionary<Key, string> CreateAssetMap() {
		var map = new Dictionary<Key, string>();
		foreach (Key key in System.Enum.GetValues(typeof(Key))) {
			if (key == Key.None) {
				continue;
			}
			map[key] = string.Format(SE_PATH_FORMAT, AssetName(key));
		}
		return map;
	}

	// EnterLarge → enter_large, GACHA_JINGLE_05 → gacha_jingle_05
	private static string AssetName(Key key) {
		var name = key.ToString();
		var builder = new System.Text.StringBuilder(name.Length + 8);
		for (int i = 0; i < name.Length; i++) {
			var c = name[i];
			if (char.IsUpper(c) && i > 0 && char.IsLower(name[i - 1])) {
				builder.Append('_');
			}
			builder.Append(char.ToLowerInvariant(c));
		}
		return builder.ToString();
	}

	public static void PlaySE(AudioService audioService, Key key) {
		if (audioService == null || key == Key.None) {
			return;
		}
		audioService.PlaySE(AssetMap[key]);
	}
}
