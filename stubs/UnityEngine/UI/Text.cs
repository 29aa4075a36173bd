// Stand-in for UnityEngine.UI: the Text component type that files name.
namespace UnityEngine.UI
{
	public class Text : MonoBehaviour
	{
	}
}
