// Stand-in for UnityEngine: the legacy GUIText component (text only, nothing is drawn).
namespace UnityEngine
{
	public class GUIText : Behaviour
	{
		public string text;
	}
}
