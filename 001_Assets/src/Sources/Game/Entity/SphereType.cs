public enum SphereType
{
	None	= 0,
}
