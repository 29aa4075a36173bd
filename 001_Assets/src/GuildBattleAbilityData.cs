/*
 * Holds one ability record, copied field by field from an AbilityResponse. Prepare gives the two
 * maps and the level-up table empty instances so they can be read before the first update.
 * UpdateFromResponse then replaces them with the response's own references, so a null in the
 * response overwrites those empty defaults.
 */
using System.Collections.Generic;

// ギルドバトル攻守詳細
public class GuildBattleAbilityData {
	// コンストラクタ
	public GuildBattleAbilityData() {
	}

	// アプリ内能パラメータマップ（レベル１の時）
	public Dictionary<string, object> BaseParamMap { get; private set; }
	
	// 説明テキスト
	public string Description { get; private set; }
	
	// アプリ内成長パラメータマップ（レベル１から１上げるのに必要な数値のマップ）
	public Dictionary<string, object> GrowParamMap { get; private set; }
	
	// ID
	public int Id { get; private set; }
	
	// ステータスを表示するか判定フラグ 0:非表示 1:表示
	public int IsShowStatusParam { get; private set; }
	
	// レベルupテーブル（１～２へのupに必要な数値、２～３へのupに必要な数値・・・がCSV）
	public List<object> LvupTable { get; private set; }
	
	// 最大レベル
	public int MaxLevel { get; private set; }
	
	// 名称
	public string Name { get; private set; }

	// 対象 ID
	// 1:攻守 2:全体
	public int TargetId { get; private set; }
	
	// タイミングID
	public int TimingId { get; private set; }
	
	// 種別
	public int TypeId { get; private set; }

	// 準備
	public void Prepare() {
		BaseParamMap = new Dictionary<string, object> ();
		GrowParamMap = new Dictionary<string, object> ();
		LvupTable = new List<object> ();
	}

	// 情報の更新
	public void UpdateFromResponse(API.AbilityResponse response) {
		// These are reference assignments, so the maps and table are shared with the response
		// object, not copied.
		BaseParamMap = response.BaseParamMap;
		Description = response.Description;
		GrowParamMap = response.GrowParamMap;
		Id = response.Id;
		IsShowStatusParam = response.IsShowStatusParam;
		LvupTable = response.LvupTable;
		MaxLevel = response.MaxLevel;
		Name = response.Name;
		TargetId = response.TargetId;
		TimingId = response.TimingId;
		TypeId = response.TypeId;
	}
}
