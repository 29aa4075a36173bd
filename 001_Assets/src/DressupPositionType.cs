/// <summary>
/// Dress-up slot positions numbered 1 to 5, with Skin at 99.
/// </summary>
public enum DressupPositionType
{
	Head = 1,
	Face = 2,
	Neck = 3,
	Back = 4,
	Tail = 5,

	Skin = 99,
}
