/// <summary>
/// Vertical placement of a message window: top, center or bottom.
/// </summary>
public enum MessageWindowPosition
{
	Top,
	Center,
	Bottom,
}
