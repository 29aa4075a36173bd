/// <summary>
/// Gacha position slots 1 to 4; the default zero matches no member.
/// </summary>
public enum GachaPositionType
{
	Left = 1,
	Right = 2,
	Center = 3,
	Normal = 4,
}
