public enum ArtFilterByJob
{
	/// <summary>
	/// Hero is 0 here but 1 in JobType; convert by adding 1.
	/// </summary>
	Hero,			// 全体.
	Killer,		// 剣士型.
	Attacker,		// 攻撃型.
	Defender,		// 守備型.
	Jammer,		// 妨害型.
	Supporter,		// 支援型.
}
