//port from adx2
public enum ChapterType
{
	MainStory	= 1,
	SubStory	= 2,
	WeekQuest	= 3,
	Event		= 4,
	Multi		= 5,
	Limited		= 6,
	/// <summary>
	/// Demo is 99, far from 1–6; keep new types below it.
	/// </summary>
	Demo		= 99,
}
