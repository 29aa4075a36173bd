/*
 * Holds one reward item of a bonus rank. The three constructors and FromResponse overloads take
 * the general, weekly and successive master-data responses and copy the same eight fields from
 * each one. Once loaded, the source type is not recorded, so callers see the three kinds as the
 * same shape.
 */
using System;
using System.Collections.Generic;

// ギルドバトルボーナスデータ用データクラス
public class GuildBattleBonusData {
	// コンストラクタ
	public GuildBattleBonusData() {
	}
	public GuildBattleBonusData(API.GuildBattleBonusMasterDataResponse data) {
		FromResponse(data);
	}
	public GuildBattleBonusData(API.GuildBattleWeeklyBonusMasterDataResponse data) {
		FromResponse(data);
	}
	public GuildBattleBonusData(API.GuildBattleSuccessiveBonusMasterDataResponse data) {
		FromResponse(data);
	}

	// 子マスタID
	public int ChildMasterId { get; private set; }

	// 個数
	public int Count { get; private set; }

	// ID
	public int Id { get; private set; }

	// アイテムID
	public int ItemId { get; private set; }

	// Itemのアイテムタイプ
	public int ItemTypeId { get; private set; }

	// 名前
	public string Name { get; private set; }

	// ボーナスの種類
	public string Type { get; private set; }
	
	/// <summary>
	/// This holds the response's dictionary reference, not a copy of it.
	/// </summary>
	public Dictionary<string, object> Params { get; private set; }

	/// <summary>
	/// Each overload assigns every property, so reusing an instance leaves nothing behind from an
	/// earlier response.
	/// </summary>
	public void FromResponse(API.GuildBattleBonusMasterDataResponse data) {
		ChildMasterId = data.ChildMasterId;
		Count = data.Count;
		Id = data.Id;
		ItemId = data.ItemId;
		ItemTypeId = data.ItemTypeId;
		Name = data.Name;
		Type = data.Type;
		Params = data.Params;
	} 

	public void FromResponse(API.GuildBattleWeeklyBonusMasterDataResponse data) {
		ChildMasterId = data.ChildMasterId;
		Count = data.Count;
		Id = data.Id;
		ItemId = data.ItemId;
		ItemTypeId = data.ItemTypeId;
		Name = data.Name;
		Type = data.Type;
		Params = data.Params;
	}

	public void FromResponse(API.GuildBattleSuccessiveBonusMasterDataResponse data) {
		ChildMasterId = data.ChildMasterId;
		Count = data.Count;
		Id = data.Id;
		ItemId = data.ItemId;
		ItemTypeId = data.ItemTypeId;
		Name = data.Name;
		Type = data.Type;
		Params = data.Params;
	}
}
