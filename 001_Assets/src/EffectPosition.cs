/// <summary>
/// Effect anchor points: center or bottom, plain or container-relative.
/// </summary>
public enum EffectPosition
{
	Center,
	Bottom,

	ContainerCenter,
	ContainerBottom,
}
