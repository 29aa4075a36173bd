public enum TutorialMessageId
{
	// チュートリアル本編.
	MyPage				= 1,
	AreaSelect			= 2,
	StageSelect			= 3,
	EndingTalk			= 4,

	// チュートリアルバトル.
	BattleAttack1		= 11,
	BattleAttack2		= 12,
	BattleAttack3		= 13,
	BattleChain1		= 21,
	BattleChain2		= 22,
	BattleChain3		= 23,
	BattleChain4		= 24,
	BattleSkill1		= 31,
	BattleSkill2		= 32,
	BattleSkill3		= 33,
	BattleSkill4		= 34,
	BattleGuard1		= 41,
	BattleGuard2		= 42,
	BattleGuard3		= 43,
	BattleWait1			= 51,
	BattleSphere1		= 61,
	BattleSphere2		= 62,

	// 個別チュートリアル(100 + IndividualTutorialData.HashKey).
	LogTutorial			= 101,
	RealmTutorial1		= 102,
	RoomTutorial		= 104,
	UnitTutorial2		= 106,
	UnitTutorial3		= 107,
	UnitTutorial5		= 109,
	UnitTutorial6		= 110,
	UnitTutorial7		= 111,
	RealmTutorial3		= 112,
	RealmTutorial4		= 113,
	RealmTutorial5		= 114,
	RealmTutorial7		= 116,
	RealmTutorial8		= 117,
	RegaliaTutorial2	= 120,
}
