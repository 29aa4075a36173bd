/// <summary>
/// Byte-backed hit outcomes starting at 1, so the default zero matches no member.
/// </summary>
public enum HitType : byte
{
	Normal		= 1,
	Critical	= 2,
	Miss		= 3,
	Regist		= 4,
}
