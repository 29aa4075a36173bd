/*
 * Holds the client-side state for the guild battle as a singleton. Prepare creates and prepares
 * the information, progress, detail, ability-master and constant containers. The UpdateFrom
 * methods each route one API response into one of those containers, and Fetch is fed by both the
 * battle fetch response and the use-ability response. UpdateTime advances Fetch and each of its
 * guild abilities by the same elapsed time. The area and art getters return null until Prepare has
 * run, but CurrentSelectAreaData and UpdateTime read the containers directly, so they need Prepare
 * first.
 */
using System.Collections.Generic;
using UnityEngine;

public class GuildBattle : SingletonMonoBehaviour<GuildBattle> {

	public static readonly int FIRST_FETCH_TIME = -1;
	public static readonly int AREA_MAX = 3; // 楯の数
	public static readonly int ABILITY_MAX = 5; // バフの数
	public static readonly int PARTY_MAX = 6;
	/// <summary>
	/// With PARTY_MAX at 6, index 6 lies just past the party indices 0 to 5.
	/// </summary>
	public static readonly int SUPPORT_UNIT_INDEX = 6;

	// 現在選択してる難易度を保存
	private static readonly string CURRENT_DIFFICULTY_KEY = "GuildBattleCurrentDifficulty";

	//
	// インスタンス変数
	//

	// 利用可能か
	public bool IsPrepared { get; private set; }

	// 現在選択してるエリア種別
	public AreaType CurrentSelectArea { get; set; }

	// 選択中難易度
	public DifficultyType CurrentDifficulty {
		// The stored int is read on every get. A missing key falls back to Standard, and any
		// stored int is cast as it is, even if it matches no enum member.
		get {
			var saveData = Singleton<PrefsUtil>.Instance.SaveData;
			if(!saveData.ContainsKey(CURRENT_DIFFICULTY_KEY)) {
				return DifficultyType.Standard;
			}

			var difficulty = saveData.Get<int>(CURRENT_DIFFICULTY_KEY);
			return (DifficultyType)difficulty;
		}
		// Each assignment writes the value and saves it at once, so the choice survives a restart.
		set {
			var saveData = Singleton<PrefsUtil>.Instance.SaveData;
			saveData.Set(CURRENT_DIFFICULTY_KEY, (int)value);
			saveData.Save();
		}
	}

	// ビュー種別
	public ViewType CurrentViewType { get; set; }

	// 情報
	public GuildBattleInformationData Information { get; private set; }

	// 戦況
	public GuildBattleFetchData Fetch { get; private set; }

	// 詳細
	public GuildBattleDetailData Detail { get; private set; }

	// 定数データ
	public GuildBattleConstData ConstData { get; private set; }

	// 現在選択してるエリア
	public GuildBattleAreaData CurrentSelectAreaData { 
		// Unlike the other area getters, this one has no IsPrepared check and always reads the
		// enemy guild's area.
		get { return Information.EnemyGuild.GetArea(CurrentSelectArea); }
	}

	// 能力１マスター
	public GuildBattleAbilityMastersData AbilityMaster { get; private set; }

	// 準備
	public void Prepare(){
		Information = new GuildBattleInformationData ();
		Fetch = new GuildBattleFetchData ();
		Detail = new GuildBattleDetailData ();
		AbilityMaster = new GuildBattleAbilityMastersData ();
		ConstData = new GuildBattleConstData ();

		Information.Prepare ();
		Fetch.Prepare ();
		Detail.Prepare ();
		AbilityMaster.Prepare ();
		ConstData.Prepare ();

		CurrentViewType = ViewType.Normal;
		// A missing key already reads as Standard, so this branch only runs when a stored 0
		// exists; it then overwrites that value with Standard.
		if(CurrentDifficulty == DifficultyType.None) {
			CurrentDifficulty = DifficultyType.Standard;
		}

		// This is set last, so the helpers below only hand out data once every container is
		// prepared.
		IsPrepared = true;
	}

	// 撤収
	public void Teardown(){
	}

	// 共通経過時間
	public void UpdateTime(float elapse){
		Fetch.UpdateTime (elapse);

		var limit = Fetch.GuildAbilities.Count;
		for(var i = 0; i < limit; ++i){
			Fetch.GuildAbilities [i].UpdateTime (elapse);
		}
	}

	//
	// API
	//

	// 概要
	public void UpdateFromBattleInformationsResponse(API.BattleInformationsResponse response){
		Information.UpdateFromResponse (response);
	}

	// 進捗
	public void UpdateFromFetchBattlesResponse(API.FetchBattlesResponse response){
		Fetch.UpdateFromResponse (response);
	}

	// 攻守と能力
	public void UpdateFromBattleDetailInformationsResponse(API.BattleDetailInformationsResponse response){
		Detail.UpdateFromResponse (response);
	}

	// 強化実行
	public void UpdateFromBattleUseAbilityResponse(API.BattleUseAbilityResponse response){
		Fetch.UpdateFromResponse (response);
	}

	// 強化マスター一覧
	public void UpdateFromGuildBattleAbilityItemsResponse(API.GuildBattleAbilityItemsResponse response){
		AbilityMaster.UpdateFromResponse (response);
	}
	
	// 各種定数
	public void UpdateFromBattleConstResponse(API.BattleConstsResponse response){
		ConstData.UpdateFromResponse (response);
	}

	//
	// ヘルパー
	//

	// 自ギルドのエリアデータ取得
	public GuildBattleAreaData GetAllyArea(int areaNum){
		// The number goes through ToAreaType, so an out-of-range number reaches GetArea as
		// AreaType.None after an error is logged.
		return GetAllyArea (ToAreaType(areaNum));
	}

	// 自ギルドのエリアデータ取得
	public GuildBattleAreaData GetAllyArea(AreaType areaType){
		if (!IsPrepared) {
			return null;
		}
		return Information.AllyGuild.GetArea (areaType);
	}

	// 相手ギルドのエリアデータ取得
	public GuildBattleAreaData GetEnemyArea(int areaNum){
		return GetEnemyArea (ToAreaType(areaNum));
	}

	// 相手ギルドのエリアデータ取得
	public GuildBattleAreaData GetEnemyArea(AreaType areaType){
		if (!IsPrepared) {
			return null;
		}
		return Information.EnemyGuild.GetArea (areaType);
	}

	public GuildBattleDetailArtData GetArtDetail(AreaType areaType) {
		if(!IsPrepared) {
			return null;
		}
		return Detail.GetArtDetail(areaType);
	}

	// エリア名を取得
	public string GetAreaName(AreaType areaType) {
		switch (areaType) {
			case AreaType.A:
				return "A";
			case AreaType.B:
				return "B";
			case AreaType.C:
				return "C";
		}
		return string.Empty;
	}

	// 難易度名を取得
	public string GetDifficultyName(DifficultyType difficultyType) {
		switch(difficultyType) {
			case DifficultyType.Standard:
				return "スタンダード";
			case DifficultyType.Expert:
				return "エキスパート";
			case DifficultyType.Ultimate:
				return "アルティメット";
		}
		return string.Empty;
	}

	// 防衛アート生成
	public Unit CreateDefenseArt(int id) {
		// This builds a placeholder Hero unit with attribute 1, level 1, no awakening, max HP 1
		// and an empty attack-rate list. The id also serves as the unit's string id.
		var masterParameter = new UnitMasterData.Parameter ();
		masterParameter.atkRates = new List<float> ();
		masterParameter.attributeId = 1;

		var parameter = new Unit.Parameter ();
		parameter.masterId = id;
		parameter.master = new UnitMasterData (masterParameter);
		parameter.maxHp = 1;
		parameter.level = 1;
		parameter.awakeCount = 0;

		var unit = new Unit (id.ToString (), UnitType.Hero, parameter);
		unit.PositionId = 1;
		unit.Hp = unit.MaxHp;

		return unit;
	}

	// 防衛アート生成
	public Unit CreateDefenseArt(int id,int attribute,int level,int awakeCount) {
		var masterParameter = new UnitMasterData.Parameter ();
		masterParameter.atkRates = new List<float> ();
		masterParameter.attributeId = attribute;

		var parameter = new Unit.Parameter ();
		parameter.masterId = id;
		parameter.master = new UnitMasterData (masterParameter);
		parameter.maxHp = 1;
		parameter.level = level;
		parameter.awakeCount = awakeCount;

		var unit = new Unit (id.ToString (), UnitType.Hero, parameter);
		unit.PositionId = 1;
		unit.Hp = unit.MaxHp;

		return unit;
	}

	//
	// static
	//

	// エリア番号からエリアタイプへの変換
	public static AreaType ToAreaType(int areaNum) {
		// Only 1 to AREA_MAX is valid. For example, 2 is cast to B, while 0 or 4 logs an error and
		// gives None. The cast works because the enum values equal the area numbers.
		if (areaNum < 1 || AREA_MAX < areaNum) {
			Debug.LogError ("エリア番号が不正です " + areaNum);
			return AreaType.None;
		}
		return (AreaType)areaNum;
	}

	//
	// 列挙
	//

	// エリア種別
	public enum AreaType {
		None = 0,
		A = 1,
		B = 2,
		C = 3
	}

	// 難易度
	public enum DifficultyType {
		None = 0,
		Standard = 1,
		Expert = 2,
		Ultimate = 3
	}

	// 占領時ボーナス種別
	public enum OccupationBonusType {
		Ally = 1,
		Enemy = 2,
		Neutral = 3
	}

	// ビュー
	public enum ViewType {
		/// <summary>
		/// Because None is -1, Normal is 0 and Fever is 1.
		/// </summary>
		None = -1,
		Normal,		// 通常
		Fever	// フィーバー
	}
}
