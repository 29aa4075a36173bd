public enum JobType
{
	/// <summary>
	/// None is -1, not 0; default(JobType) is 0, which matches no member.
	/// </summary>
	None		= -1,
	Hero 		= 1,	//全体
	Killer		= 2,	//剣士
	Attacker	= 3,	//攻撃
	Defender	= 4,	//防御
	Jammer		= 5,	//妨害
	Supporter	= 6		//支援
}
