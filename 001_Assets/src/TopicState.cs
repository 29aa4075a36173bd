public enum TopicState
{
	None			= 0,
	Success			= 1,
	MissingGuild	= 2,	// ギルドが見つからない.
}
