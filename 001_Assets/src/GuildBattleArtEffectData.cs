/*
 * Holds the bonus effect attached to an area's art and is overwritten by each
 * BattleInformationEffectResponse. GetIcon builds an asset path from the service's art-effect
 * bundle path and TypeId; for example, TypeId 3 gives that path followed by "/3".
 */
using System.Collections.Generic;
using UnityEngine;

// アートボーナスデータクラス
public class GuildBattleArtEffectData {
	// コンストラクタ
	public GuildBattleArtEffectData() {
	}

	// ボーナス説明
	public string Description { get; private set; }

	// ボーナスID
	public int Id { get; private set; }

	// ボーナス名
	public string Name { get; private set; }

	// 種別
	// 1:全体強化 2:与ダメ強化 3:被ダメ軽減 4:獲得バフ数増加  5:状態異常無効  5～10防御バフ
	public int TypeId { get; private set; }

	// Min
	public float MinVal { get; private set; }

	// Max
	public float MaxVal { get; private set; }

	// ボーナスエフェクト
	public List<API.BaseEffectResponse> Effects { get; private set; }

    // アートの効果情報をセット
	public void UpdateFromResponse(API.BattleInformationEffectResponse response) {
		Description = response.Description;
		Id = response.Id;
		Name = response.Name;
		Effects = response.Effects;
		TypeId = response.TypeId;
		MinVal = response.MinVal;
		MaxVal = response.MaxVal;
	}

	// アイコンを取得
	public string GetIcon() {
		// TypeId 0 is treated as having no effect icon, so callers must handle a null path.
		if (TypeId == 0) {
			return null;
		}
		return string.Format ("{0}/{1}", GuildBattleService.ART_EFFECT_ASSET_BUNDLE_PATH, TypeId);
	}
}
