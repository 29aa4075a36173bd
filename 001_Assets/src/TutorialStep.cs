public enum TutorialStep
{
	Init			= 0,	// 未開始.
	Download		= 1,	// データダウンロード.
	InputName		= 2,	// 名前入力.
	SelectRealm		= 3,	// レルム選択.
	Introduction	= 4,	// 導入ムービー.
	Quest1			= 5,	// 最初のクエスト.
	Story1			= 6,	// ストーリー1.
	Opening			= 7,	// オープニングムービー.
	Story2			= 8,	// ストーリー2.
	MyPage			= 9,	// マイページ案内.
	FirstFree		= 10,	// 初回無料召喚.
	AreaSelect		= 11,	// エリア選択.
	StageSelect		= 12,	// ステージ選択.
	Quest2			= 13,	// 2回目のクエスト.
	EndingTalk		= 14,	// 締めの会話.
	Finished		= 99,	// 完了.
}
