using GuildBattleDiffType = GuildBattle.DifficultyType;

/// <summary>
/// [ユーティリティクラス] ギルドバトル（個人戦＋団体戦）
/// </summary>
public static class GuildBattleUtil {

	/// <summary>
	/// ギルドバトルエリアタイプの名称を返却
	/// </summary>
	/// <returns>ギルドバトルエリアタイプ名称</returns>
	/// <param name="areaType">エリアタイプ</param>
	public static string GetAreaName(GuildBattle.AreaType areaType){
		// Short label for an area. Any other area gives an empty string.
		switch(areaType){
		// A拠点
		case GuildBattle.AreaType.A:
			return "A";
		// B拠点
		case GuildBattle.AreaType.B:
			return "B";
		// C拠点
		case GuildBattle.AreaType.C:
			return "C";
		default:
			break;
		}

		return string.Empty;
	}

	/// <summary>
	/// ギルドバトルエリアタイプの正式名称を返却
	/// </summary>
	/// <returns>ギルドバトルエリアタイプ正式名称</returns>
	/// <param name="areaType">エリアタイプ</param>
	public static string GetAreaFullName(GuildBattle.AreaType areaType){
		// Full display name for an area. Any other area gives an empty string.
		switch(areaType){
			// A拠点
		case GuildBattle.AreaType.A:
			return "拠点A";
			// B拠点
		case GuildBattle.AreaType.B:
			return "拠点B";
			// C拠点
		case GuildBattle.AreaType.C:
			return "拠点C";
		default:
			break;
		}
		
		return string.Empty;
	}

	/// <summary>
	/// 難易度タイプの名称を返却
	/// </summary>
	/// <returns>難易度の名称</returns>
	/// <param name="difficultyType">enum difficulty type.</param>
	public static string GetDifficultyName(GuildBattle.DifficultyType difficultyType) {
		// Display name for a difficulty. Unlisted difficulties give an empty string.
		switch (difficultyType) {
		// スタンダード
		case GuildBattleDiffType.Standard:
			return "スタンダード";
		// エキスパート
		case GuildBattleDiffType.Expert:
			return "エキスパート";
		// アルティメット
		case GuildBattleDiffType.Ultimate:
			return "アルティメット";
		default:
			break;
		}

		return string.Empty;
	}

}
