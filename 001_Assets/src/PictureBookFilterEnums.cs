// 属性で絞る
public enum PictureBookFilterByAttribute
{
	Fire,		// 火属性.
	Water,		// 水属性.
	Wood,		// 木属性.
	Light,		// 光属性.
	Dark,		// 闇属性.
}

// 役割で絞る
public enum PictureBookFilterByJob
{
	/// <summary>
	/// Hero is 0 here but 1 in JobType.
	/// </summary>
	Hero, 		//全体
	Killer,		//剣士
	Attacker,	//攻撃
	Defender,	//防御
	Jammer,		//妨害
	Supporter,	//支援
}

// レアで絞る
public enum PictureBookFilterByRare
{
	R1,		// R1 ☆1
	R2,		// R2 ☆2
	R3,		// R3 ☆3
	R4,		// R4 ☆4
	R5,		// R5 ☆5
}

// レルムで絞る
public enum PictureBookFilterByRealm
{
	/// <summary>
	/// Huma is 0 and None is last (6), unlike RealmType, where None is 0.
	/// </summary>
	Huma,	//人間
	Spare,	//予備種
	Animal,	//獣
	Blood,	//血族
	Sky,	//空
	Hell,	//地獄
	None,	//未設定
}

// スペックで絞る
public enum PictureBookFilterBySpec
{
	Human,
	Art, // 神器.
}
