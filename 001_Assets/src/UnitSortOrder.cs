public enum UnitSortOrder
{
	ASC,
	DESC,
}
