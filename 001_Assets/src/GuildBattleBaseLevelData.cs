/*
 * Stores the reached level of areas 1 to 3 from a FetchBattleDefLevelResponse and looks one up by
 * area type.
 */
using UnityEngine;

// ギルドバトルエリアレベルデータクラス
public class GuildBattleBaseLevelData {
	// コンストラクタ
	public GuildBattleBaseLevelData() {
	}

	// エリア１のレベル
	public int Base1 { get; private set; }

	// エリア２のレベル
	public int Base2 { get; private set; }

	// エリア３のレベル
	public int Base3 { get; private set; }

	// データをセット
	public void UpdateFromResponse(API.FetchBattleDefLevelResponse response) {
		Base1 = response.Base1;
		Base2 = response.Base2;
		Base3 = response.Base3;
	}

	// 現在の到達Lvを取得
	public int GetBaseLevelByArea(GuildBattle.AreaType areaType) {
		switch (areaType) {
			case GuildBattle.AreaType.A:
				return Base1;
			case GuildBattle.AreaType.B:
				return Base2;
			case GuildBattle.AreaType.C:
				return Base3;
		}
		// AreaType.None, or any value outside A to C, gives level 1 rather than 0.
		return 1;
	}
}
