/// <summary>
/// Login bonus kinds numbered from 1; the default zero matches no member.
/// </summary>
public enum LoginBonusType
{
	Normal			= 1,
	Period			= 2,
	Special			= 3,	// 限定配布.
	Accumulation1	= 4,	// 累積ログボ（限定）.
	Accumulation2	= 5,
	Accumulation3	= 6,
}
