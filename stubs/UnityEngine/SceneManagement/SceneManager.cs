// Stand-in for UnityEngine.SceneManagement: scenes, loaded as blank placeholders.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single,
		Additive
	}

	public struct Scene
	{
		readonly SceneData data;

		internal Scene(SceneData data)
		{
			this.data = data;
		}

		public string name {
			get { return data == null ? null : data.name; }
		}

		public bool isLoaded {
			get { return data != null && data.loaded; }
		}

		internal SceneData Data {
			get { return data; }
		}
	}

	public static class SceneManager
	{
		// The scene gets one placeholder root object named after it; the switch happens at the end of the frame.
		public static void LoadScene(string sceneName)
		{
			LoadScene(sceneName, LoadSceneMode.Single);
		}

		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			Engine.AtEndOfFrame(() => Engine.LoadPlaceholderScene(sceneName, mode == LoadSceneMode.Additive));
		}

		[System.Obsolete("use SceneManager.UnloadSceneAsync")]
		public static bool UnloadScene(string sceneName)
		{
			SceneData scene = Engine.Scenes.FirstOrDefault(s => s.name == sceneName && s != Engine.DontDestroyScene);
			if (scene == null) {
				return false;
			}
			Engine.UnloadNow(scene);
			return true;
		}

		public static Scene GetSceneByName(string name)
		{
			return new Scene(Engine.Scenes.FirstOrDefault(s => s.name == name && s != Engine.DontDestroyScene));
		}

		public static void MoveGameObjectToScene(GameObject go, Scene scene)
		{
			if (scene.Data != null) {
				Engine.MoveToScene(go, scene.Data);
			}
		}
	}
}
