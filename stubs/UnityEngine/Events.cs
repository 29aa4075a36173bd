// Stand-in for UnityEngine.Events: the delegate type that files import the namespace for.
namespace UnityEngine.Events
{
	public delegate void UnityAction();
}
