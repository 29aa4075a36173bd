public enum ItemType
{
	/// <summary>
	/// Numbers run 1–24 without gaps and 0 is no member, so an unset field matches none; the next
	/// type is 25.
	/// </summary>
	LunaStone				= 1,	// 石
	Zeru					= 2,	// ゼル
	FreeGachaPoint			= 3,	// 無料ポイント.
	GachaTicket				= 4,	// ガチャチケット.
	UnitCompositeMaterial	= 5,	// ユニット合成用武器素材アイテム.
	UnitSkillMaterial		= 6,	// スキル育成に必要なユニット強化許可アイテム
	UnitExceedLimitItem		= 7,	// オーバーリミットに必要なユニット昇格アイテム
	PlayerItem				= 8,	// プレイヤーアイテム（プレミアムアイテム）.
	UnlockQuestItem			= 9,	// クエスト開放アイテム.
	ExchangeableItem		= 10,	// 交換所アイテム.
	BgImageItem				= 11,	// 背景画像アイテム.
	BgMusicItem				= 12,	// バックグラウンドミュージック(BGM)アイテム.
	EvolutionMaterial		= 13,	// 進化アイテム
	DressupItem				= 14,	// 着せ替えアイテム
	Unit					= 15,	// ユニット報酬
	Stamp					= 16,	// スタンプ
	GuildBattleAbilityItem	= 17,	// ギルドバトルアビリティアイテム
	Regalia					= 18,	// レガリア
	RegaliaUnlockItem		= 19,	// レガリア解放用アイテム
	RegaliaCompositeMaterial = 20,  // レガリア合成用素材アイテムID
	RegaliaEvolutionMaterial = 21,	// レガリア進化素材アイテムID
	ContributionPoint		= 22,	// 竜の鎧アイテム
	Degree 					= 23,	// 称号アイテム
	UnlockStoryItem			= 24,	// ストーリー開放アイテム
}
