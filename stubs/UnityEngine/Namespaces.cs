// Stand-in for UnityEngine.Events and UnityEngine.Assertions: the types that files import these namespaces for.
namespace UnityEngine.Events
{
	public delegate void UnityAction();
}

namespace UnityEngine.Assertions
{
	public static class Assert
	{
	}
}
