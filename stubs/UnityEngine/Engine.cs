// Stand-in for UnityEngine: the engine state and frame loop behind objects, scenes and lifecycles.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
	internal sealed class SceneData
	{
		static int nextHandle = 1;

		public readonly int handle = nextHandle++;
		public string name;
		public bool loaded = true;
		public GameObject placeholderRoot;
		public readonly List<GameObject> roots = new List<GameObject>();
	}

	internal static class Engine
	{
		sealed class PendingDestroy
		{
			public Object target;
			public float time;
		}

		sealed class InvokeEntry
		{
			public MonoBehaviour target;
			public string method;
			public float time;
		}

		internal static GameObject Owner;
		internal static bool InFrame;
		internal static int PendingHttp;

		internal static readonly List<SceneData> Scenes = new List<SceneData>();
		internal static SceneData ActiveScene;
		internal static SceneData DontDestroyScene;
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<PendingDestroy> destroys = new List<PendingDestroy>();
		static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
		static readonly List<Action> endOfFrame = new List<Action>();

		static Engine()
		{
			NewScenes();
		}

		static void NewScenes()
		{
			DontDestroyScene = new SceneData { name = "DontDestroyOnLoad" };
			Scenes.Add(DontDestroyScene);
			ActiveScene = new SceneData { name = "Untitled" };
			Scenes.Add(ActiveScene);
		}

		internal static void ResetState()
		{
			// Objects made by OnDestroy handlers are destroyed too, in further passes.
			for (int pass = 0; pass < 10; pass++) {
				GameObject[] roots = Scenes.SelectMany(s => s.roots).ToArray();
				if (roots.Length == 0) {
					break;
				}
				foreach (GameObject go in roots) {
					DestroyNow(go);
				}
			}
			Scenes.Clear();
			behaviours.Clear();
			destroys.Clear();
			invokes.Clear();
			endOfFrame.Clear();
			Coroutines.Clear();
			Resources.ClearCache();
			PlayerPrefs.ClearCache();
			Time.Reset();
			Application.ResetState();
			Owner = null;
			InFrame = false;
			NewScenes();
		}

		// ---- hierarchy and scenes ----

		internal static bool IsAsset(GameObject go)
		{
			return go.transform.root.gameObject.sceneData == null;
		}

		internal static void AddRoot(GameObject go, SceneData scene)
		{
			go.sceneData = scene;
			if (scene != null) {
				scene.roots.Add(go);
			}
		}

		internal static void RemoveRoot(GameObject go)
		{
			if (go.sceneData != null) {
				go.sceneData.roots.Remove(go);
			}
		}

		internal static int RootIndex(GameObject go)
		{
			return go.sceneData == null ? 0 : go.sceneData.roots.IndexOf(go);
		}

		internal static void Reparent(Transform t, Transform p)
		{
			SceneData scene = t.root.gameObject.sceneData;
			if (t.parentTransform != null) {
				t.parentTransform.children.Remove(t);
			} else {
				RemoveRoot(t.gameObject);
			}
			t.parentTransform = p;
			if (p != null) {
				p.children.Add(t);
				t.gameObject.sceneData = null;
			} else {
				AddRoot(t.gameObject, scene);
			}
		}

		internal static void MoveToScene(GameObject go, SceneData scene)
		{
			if (go.transform.parentTransform != null || go.sceneData == scene) {
				return;
			}
			RemoveRoot(go);
			AddRoot(go, scene);
		}

		internal static void MoveToDontDestroy(GameObject go)
		{
			MoveToScene(go, DontDestroyScene);
		}

		internal static IEnumerable<GameObject> AllGameObjects()
		{
			foreach (SceneData s in Scenes.ToArray()) {
				foreach (GameObject root in s.roots.ToArray()) {
					foreach (GameObject go in Walk(root)) {
						yield return go;
					}
				}
			}
		}

		static IEnumerable<GameObject> Walk(GameObject go)
		{
			yield return go;
			foreach (Transform child in go.transform.children.ToArray()) {
				foreach (GameObject g in Walk(child.gameObject)) {
					yield return g;
				}
			}
		}

		internal static GameObject FindGameObject(string path)
		{
			bool absolute = path.StartsWith("/");
			string[] parts = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 0) {
				return null;
			}
			string rest = string.Join("/", parts.Skip(1));
			IEnumerable<GameObject> candidates = absolute
				? Scenes.SelectMany(s => s.roots.ToArray())
				: AllGameObjects();
			foreach (GameObject go in candidates) {
				if (go.name != parts[0] || !go.activeInHierarchy) {
					continue;
				}
				GameObject found = go;
				if (rest.Length > 0) {
					Transform t = go.transform.Find(rest);
					found = t == null ? null : t.gameObject;
				}
				if (found != null && found.activeInHierarchy) {
					return found;
				}
			}
			GameObject placeholderRoot = ActiveScene.placeholderRoot;
			if (placeholderRoot == null || placeholderRoot.destroyed) {
				return null;
			}
			if (!absolute) {
				return placeholderRoot.transform.Find(path).gameObject;
			}
			GameObject root = parts[0] == placeholderRoot.name ? placeholderRoot : Placeholders.Create(parts[0], null);
			return rest.Length > 0 ? root.transform.Find(rest).gameObject : root;
		}

		internal static SceneData LoadPlaceholderScene(string name, bool additive)
		{
			if (!additive) {
				foreach (SceneData s in Scenes.ToArray()) {
					if (s != DontDestroyScene) {
						UnloadNow(s);
					}
				}
			}
			var scene = new SceneData { name = name };
			Scenes.Add(scene);
			if (!additive) {
				ActiveScene = scene;
			}
			var root = new GameObject(name);
			root.placeholder = true;
			MoveToScene(root, scene);
			scene.placeholderRoot = root;
			return scene;
		}

		internal static void UnloadNow(SceneData scene)
		{
			foreach (GameObject go in scene.roots.ToArray()) {
				DestroyNow(go);
			}
			scene.loaded = false;
			Scenes.Remove(scene);
			if (ActiveScene == scene) {
				ActiveScene = Scenes.FirstOrDefault(s => s != DontDestroyScene);
				if (ActiveScene == null) {
					ActiveScene = new SceneData { name = "Untitled" };
					Scenes.Add(ActiveScene);
				}
			}
		}

		internal static void AtEndOfFrame(Action action)
		{
			if (InFrame) {
				endOfFrame.Add(action);
			} else {
				action();
			}
		}

		// ---- components and lifecycle ----

		internal static Component AddComponent(GameObject go, Type type)
		{
			if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract) {
				Debug.LogError("AddComponent: " + type + " is not a concrete component type");
				return null;
			}
			Component c = CreateComponent(go, type);
			if (go.placeholder) {
				Placeholders.Fill(c);
			}
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && !c.destroyed && go.activeInHierarchy && !IsAsset(go)) {
				Awake(mb);
				Enable(mb);
			}
			return c;
		}

		internal static Component CreateComponent(GameObject go, Type type)
		{
			Owner = go;
			Component c;
			try {
				c = (Component)Activator.CreateInstance(type, true);
			} finally {
				Owner = null;
			}
			c.owner = go;
			go.components.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null) {
				behaviours.Add(mb);
			}
			return c;
		}

		static void Awake(MonoBehaviour mb)
		{
			if (mb.awoken) {
				return;
			}
			mb.awoken = true;
			Messages.Lifecycle(mb, "Awake");
		}

		static void Enable(MonoBehaviour mb)
		{
			if (mb.onEnableCalled || mb.destroyed || !mb.enabled || !mb.gameObject.activeInHierarchy) {
				return;
			}
			mb.onEnableCalled = true;
			Messages.Lifecycle(mb, "OnEnable");
		}

		static void Disable(MonoBehaviour mb)
		{
			if (!mb.onEnableCalled) {
				return;
			}
			mb.onEnableCalled = false;
			Messages.Lifecycle(mb, "OnDisable");
		}

		internal static void EnabledChanged(Behaviour b)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb == null || mb.destroyed || IsAsset(mb.gameObject)) {
				return;
			}
			if (mb.enabled) {
				if (mb.gameObject.activeInHierarchy) {
					Awake(mb);
					Enable(mb);
				}
			} else {
				Disable(mb);
			}
		}

		internal static void ActivationChanged(GameObject go, bool active)
		{
			if (IsAsset(go)) {
				return;
			}
			foreach (Component c in go.components.ToArray()) {
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.destroyed) {
					continue;
				}
				if (active) {
					Awake(mb);
					Enable(mb);
				} else {
					Disable(mb);
					Coroutines.StopAll(mb);
				}
			}
			foreach (Transform child in go.transform.children.ToArray()) {
				if (child.gameObject.activeSelf) {
					ActivationChanged(child.gameObject, active);
				}
			}
		}

		// ---- destruction ----

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			if (obj.destroyPending && delay <= 0f) {
				return;
			}
			if (delay <= 0f) {
				obj.destroyPending = true;
			}
			destroys.Add(new PendingDestroy { target = obj, time = delay <= 0f ? float.NegativeInfinity : Time.time + delay });
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) {
				return;
			}
			GameObject go = obj as GameObject;
			if (go != null) {
				DestroyGameObject(go);
				return;
			}
			Component c = obj as Component;
			if (c is Transform) {
				Debug.LogError("Destroying the transform component is not permitted.");
				return;
			}
			if (c != null) {
				DestroyComponent(c);
				return;
			}
			obj.destroyed = true;
		}

		static void DestroyGameObject(GameObject go)
		{
			if (go.activeInHierarchy) {
				ActivationChanged(go, false);
			}
			CallOnDestroy(go);
			Transform t = go.transform;
			if (t.parentTransform != null) {
				t.parentTransform.children.Remove(t);
				t.parentTransform = null;
			} else {
				RemoveRoot(go);
			}
			MarkDestroyed(go);
		}

		static void CallOnDestroy(GameObject go)
		{
			foreach (Component c in go.components.ToArray()) {
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && mb.awoken && !mb.destroyed) {
					Messages.Lifecycle(mb, "OnDestroy");
				}
			}
			foreach (Transform child in go.transform.children.ToArray()) {
				CallOnDestroy(child.gameObject);
			}
		}

		static void MarkDestroyed(GameObject go)
		{
			go.destroyed = true;
			foreach (Component c in go.components) {
				c.destroyed = true;
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null) {
					behaviours.Remove(mb);
					Coroutines.StopAll(mb);
					invokes.RemoveAll(i => i.target == mb);
				}
			}
			foreach (Transform child in go.transform.children) {
				MarkDestroyed(child.gameObject);
			}
		}

		static void DestroyComponent(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null) {
				Disable(mb);
				Coroutines.StopAll(mb);
				if (mb.awoken) {
					Messages.Lifecycle(mb, "OnDestroy");
				}
				behaviours.Remove(mb);
				invokes.RemoveAll(i => i.target == mb);
			}
			c.destroyed = true;
			c.gameObject.components.Remove(c);
		}

		static void ProcessDestroys()
		{
			for (int pass = 0; pass < 100; pass++) {
				PendingDestroy[] due = destroys.Where(d => d.time <= Time.time).ToArray();
				if (due.Length == 0) {
					return;
				}
				foreach (PendingDestroy d in due) {
					destroys.Remove(d);
					DestroyNow(d.target);
				}
			}
		}

		// ---- Invoke ----

		internal static void AddInvoke(MonoBehaviour target, string method, float delay)
		{
			invokes.Add(new InvokeEntry { target = target, method = method, time = Time.time + delay });
		}

		internal static void CancelInvoke(MonoBehaviour target, string method)
		{
			invokes.RemoveAll(i => i.target == target && (method == null || i.method == method));
		}

		static void RunInvokes()
		{
			foreach (InvokeEntry entry in invokes.Where(i => i.time <= Time.time).OrderBy(i => i.time).ToArray()) {
				if (!invokes.Remove(entry) || entry.target.destroyed) {
					continue;
				}
				if (!Messages.Call(entry.target, entry.method, null, false)) {
					Debug.LogError("Trying to Invoke method: " + entry.target.GetType().Name + "." + entry.method + " couldn't be called.");
				}
			}
		}

		// ---- the frame ----

		internal static void Frame()
		{
			InFrame = true;
			try {
				Time.Advance();
				MonoBehaviour[] list = behaviours.ToArray();
				foreach (MonoBehaviour mb in list) {
					if (!mb.started && mb.onEnableCalled && !mb.destroyed) {
						mb.started = true;
						object result = Messages.Lifecycle(mb, "Start");
						if (result is IEnumerator) {
							mb.StartCoroutine((IEnumerator)result);
						}
					}
				}
				CallAll(list, "FixedUpdate");
				CallAll(list, "Update");
				RunInvokes();
				Coroutines.Tick(false);
				CallAll(list, "LateUpdate");
				Coroutines.Tick(true);
			} finally {
				InFrame = false;
			}
			foreach (Action action in endOfFrame.ToArray()) {
				endOfFrame.Remove(action);
				action();
			}
			ProcessDestroys();
		}

		static void CallAll(MonoBehaviour[] list, string method)
		{
			foreach (MonoBehaviour mb in list) {
				if (mb.started && mb.onEnableCalled && !mb.destroyed) {
					Messages.Lifecycle(mb, method);
				}
			}
		}
	}
}
