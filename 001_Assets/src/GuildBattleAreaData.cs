/*
 * Represents one of the three areas, for either the ally or the enemy guild. Prepare must run
 * before UpdateFromResponse, because the update writes into the ArtEffect that Prepare creates.
 * The update stores the art's stats and rebuilds the defending Unit through
 * GuildBattle.CreateDefenseArt. GP, reached level and battle state are not stored here; they are
 * read live from GuildBattle.Instance.Fetch, and IsAllyArea picks the ally or enemy side.
 */
using UniLinq;

// ギルドバトルエリアデータクラス
public class GuildBattleAreaData {
	// コンストラクタ
	public GuildBattleAreaData(GuildBattle.AreaType areaType, bool isAllyArea) {
		AreaType = areaType;
		IsAllyArea = isAllyArea;
	}

	// 現在阿修羅覚醒回数
	public int AwakeCount { get; private set; }

	// 基本レベル
	public int BaseLevel { get; private set; }

	// アート効果
	public GuildBattleArtEffectData ArtEffect { get; private set; }

	// ユーザーのレベル
	public int Level { get; private set; }

	// アート属性ID
	public int UnitAttributeId { get; private set; }

	// アートID
	public int UnitId { get; private set; }

	// 味方のエリアか
	public bool IsAllyArea { get; private set; }

	// エリアタイプ
	public GuildBattle.AreaType AreaType { get; private set; }
	// 防衛ユニット
	public Unit Unit { get; private set; }

    // 準備
    public void Prepare() {
		ArtEffect = new GuildBattleArtEffectData ();
	}

    // データをセット
    public void UpdateFromResponse(API.BattleInformationBaseResponse response) {
    	AwakeCount = response.AwakeCount;
    	BaseLevel = response.BaseLevel;
    	Level = response.Level;
    	UnitAttributeId = response.UnitAttributeId;
    	UnitId = response.UnitId;
		ArtEffect.UpdateFromResponse (response.Effect);

		// A new Unit replaces the previous one on each update, built from the same id, attribute,
		// level and awake count that were just stored.
		Unit = GuildBattle.Instance.CreateDefenseArt (response.UnitId, response.UnitAttributeId, response.Level, response.AwakeCount);
	}

	// 現在のGPを取得
	public int GetGP() {
		if (IsAllyArea) {
			return GuildBattle.Instance.Fetch.AllyGP.GetGPByArea( AreaType );
		} else {
			return GuildBattle.Instance.Fetch.EnemyGP.GetGPByArea( AreaType );
		}
	}

	// 現在の到達Lvを取得
	public int GetBaseLevel() {
		if (IsAllyArea) {
			return GuildBattle.Instance.Fetch.AllyBaseLevel.GetBaseLevelByArea( AreaType );
		} else {
			return GuildBattle.Instance.Fetch.EnemyBaseLevel.GetBaseLevelByArea( AreaType );
		}
	}

	// 戦闘中か
	public bool IsInBattle() {

		// This returns true when any member attack has a Base equal to this area's number, and
		// LastOrDefault only serves as an existence check. For example, area B (2) with one attack
		// whose Base is 2 gives true.
		var attack = GuildBattle.Instance.Fetch.Effects.MemberAttacks.Where (
			x => x.Base == GetAreaNum() ).LastOrDefault ();
		if (attack != null) {
			return true;
		} else {
			return false;
		}
	}

	// エリア番号を取る
	public int GetAreaNum() {
		// This relies on AreaType values matching area numbers: A is 1, B is 2, C is 3.
		return (int)AreaType;
	}

	// 占有時のBPを取る
	public int GetBP(GuildBattle.DifficultyType difficultyType) {
		// ユーザーのBPは共通で２０です
		return 20;
	}
}
