/// <summary>
/// Chain reticle variants, implicitly numbered from Normal zero to Overlap five.
/// </summary>
public enum ChainReticleType
{
	Normal,
	Fast,
	Slow,
	Acceleration,
	ChangeUp,
	Overlap,
}
