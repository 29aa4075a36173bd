// ユニットアビリティ発動タイミング
// マスタの列挙値と一致すること！
public enum AbilityTiming
{
	/// <summary>
	/// Numbers skip 4, 5, 8 and 13; take new numbers from the master, not the next free one.
	/// </summary>
	Common					= 1,    //共通
	Alive					= 2,    //生存中
	Damaging				= 3,    //ダメージを受けた
	Guard					= 6,    //ガード成功
	Dying					= 7,    //死亡した
	WaitTurn				= 9,    //待機ターン
	Chain					= 10,    //アタックチェイン
	AttackTurn				= 11,    //攻撃ターン
	MoveWave				= 12,    //ウェーブ移動
	Killing					= 14,    //敵を倒した
	AllyDying				= 15,    //仲間が死亡した
}
