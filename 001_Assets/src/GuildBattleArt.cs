/*
 * Holds one guild member's art entry. Every field is filled once in the constructor from a
 * GuildArtResponse, and all setters are private. IsSelectedByMe compares UserId with the current
 * player's id. IsSelected treats any BaseId above zero as an assigned area, so 0 or a negative
 * value means unassigned.
 */
using UnityEngine;

// ギルドバトル攻属性
public class GuildBattleArt  {
	// コンストラクタ
	public GuildBattleArt(API.GuildArtResponse response) {
		Atk = response.Atk;
		AwakeCount = response.AwakeCount;
		BaseId = response.BaseId;
		BaseEffect = response.BaseEffect;
		CreatedAt = response.CreatedAt;
		GuildId = response.GuildId;
		Hp = response.Hp;
		Level = response.Level;
		UserUnit = response.UserUnit;
		UnitId = response.UnitId;
		UserId = response.UserId;
	}

	// ユニットの攻撃力
	public int Atk { get; private set; }
	
	// 現在阿修羅覚醒回数
	public int AwakeCount { get; private set; }
	
	// ベースエリアID
	public int BaseId { get; private set; }
	
	// 作成時刻
	public int CreatedAt { get; private set; }
	
	// ギルドID
	public int GuildId { get; private set; }

	// 効果
	public API.GuildBattleBaseEffectResponse BaseEffect { get; private set; }
	
	// ユニットHP
	public int Hp { get; private set; }
	
	// ユーザーのレベル
	public int Level { get; private set; }
	
	// ユニットID
	public string UnitId { get; private set; }
	
	// ユーザーID
	public string UserId { get; private set; }

	// ユーザーユニットクラス
	public API.UserUnitResponse UserUnit { get; private set; }

	// 自分で選択した属性か
	public bool IsSelectedByMe {
		// This compares string values, so it reads UserService.Instance.Player on every access.
		get{ return UserId == UserService.Instance.Player.Id; }
	}

	// 属性が選択されているか
	public bool IsSelected {
		get{ return BaseId > 0; }
	}
}
