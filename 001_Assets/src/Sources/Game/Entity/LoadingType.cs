public enum LoadingType
{
	Communication,
	Scene,
	Tips,
	Download
}
