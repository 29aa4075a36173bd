/// <summary>
/// チェイン情報.
/// </summary>
public class ChainTemplate
{
	public int				ChainCount { get; private set; }
	public int				SkillCharge { get; private set; }
	public ReticleType		ReticleType { get; private set; }
	public float			AcceptDuration { get; private set; }
	public int				SphereReloadCount { get; private set; }

	/// <summary>
	/// Stores the values as given, with no checks. ComboManager keeps one per chain count, and for
	/// non-tutorial battles AcceptDuration is the number of seconds a chain stays acceptable after
	/// its finish time.
	/// </summary>
	public ChainTemplate( int chainCount, int skillCharge, ReticleType reticleType, float acceptDuraton, int sphereReloadCount )
	{
		this.ChainCount			= chainCount;
		this.SkillCharge		= skillCharge;
		this.ReticleType		= reticleType;
		this.AcceptDuration		= acceptDuraton;
		this.SphereReloadCount	= sphereReloadCount;
	}
}
