public enum SphereIconState
{
	Default,
	Ready,
}
