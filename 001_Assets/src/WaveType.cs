public enum WaveType
{
	NORMAL	= 1,
	BOSS	= 2,
}
