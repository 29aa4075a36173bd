/// <summary>
/// Byte-backed ailment categories: none, ailment, buff, debuff and special.
/// </summary>
public enum AilmentType : byte
{
	None		= 0,
	Ailment		= 1,
	Buff		= 2,
	Debuff		= 3,
	Special		= 4
}
