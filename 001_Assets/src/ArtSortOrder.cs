/// <summary>
/// Sort direction for art lists: ascending (0) or descending (1).
/// </summary>
public enum ArtSortOrder
{
	ASC,
	DESC,
}
