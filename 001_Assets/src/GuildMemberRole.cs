/// <summary>
/// Guild member ranks, rising in value from Normal 0 to Master 2.
/// </summary>
public enum GuildMemberRole
{
	Normal      = 0,
	SubMaster   = 1,
	Master      = 2,
}
