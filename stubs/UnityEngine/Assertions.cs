// Stand-in for UnityEngine.Assertions (the files import it; nothing in it is called).
namespace UnityEngine.Assertions
{
	public static class Assert
	{
	}
}
