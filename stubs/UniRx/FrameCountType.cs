// Stand-in for UniRx: FrameCountType, which frame loop a frame-counting operator counts.
namespace UniRx
{
	public enum FrameCountType
	{
		Update,
		FixedUpdate,
		EndOfFrame
	}
}
