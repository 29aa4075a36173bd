public enum UnitRange
{
	Near	= 1,	// 近接.
	Far		= 2,	// 遠隔.
}
