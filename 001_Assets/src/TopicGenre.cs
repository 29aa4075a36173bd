public enum TopicGenre
{
	Chat		= 1,	// 雑談.
	Realm		= 2,	// レルム.
	Character	= 3,	// キャラクター.
	Recruit		= 4,	// 募集.
}
