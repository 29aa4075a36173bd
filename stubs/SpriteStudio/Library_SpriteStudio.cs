// Stand-in for SpriteStudio: Library_SpriteStudio (user data of animation keys, finding the draw manager of parts).
using UnityEngine;

namespace Library_SpriteStudio.Data
{
	public class AttributeUserData
	{
		public string Text = "";
	}
}

namespace Library_SpriteStudio.Utility
{
	public static class Parts
	{
		// The draw manager on the object or above it, or null.
		public static Script_SpriteStudio_ManagerDraw ManagerDrawGetParent(GameObject go)
		{
			for (Transform t = go == null ? null : go.transform; t != null; t = t.parent) {
				Script_SpriteStudio_ManagerDraw[] found = t.gameObject.GetComponents<Script_SpriteStudio_ManagerDraw>();
				if (found.Length > 0) {
					return found[0];
				}
			}
			return null;
		}
	}
}
