/// <summary>
/// Loading screen kinds, implicitly numbered from Communication zero.
/// </summary>
public enum LoadingType
{
	Communication,
	Scene,
	Tips,
	Download,
	QuestLoading,
	TutorialLoading
}
