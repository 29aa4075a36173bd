// Stand-in for UnityEngine: GameObject (components, active flags, tags, lookup, messages).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal SceneData sceneData;
		internal bool placeholder;
		internal Type placeholderFor;
		bool activeSelfFlag = true;
		Transform transformComponent;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			Engine.Owner = this;
			transformComponent = new Transform();
			components.Add(transformComponent);
			Engine.AddRoot(this, Engine.ActiveScene);
		}

		public Transform transform {
			get { return transformComponent; }
		}

		public GameObject gameObject {
			get { return this; }
		}

		public int layer { get; set; }

		public string tag { get; set; } = "Untagged";

		public bool activeSelf {
			get { return activeSelfFlag; }
		}

		public bool activeInHierarchy {
			get {
				if (!activeSelfFlag) {
					return false;
				}
				Transform p = transformComponent.parent;
				return p == null || p.gameObject.activeInHierarchy;
			}
		}

		[Obsolete("use activeSelf / SetActive")]
		public bool active {
			get { return activeInHierarchy; }
			set { SetActive(value); }
		}

		public void SetActive(bool value)
		{
			if (value == activeSelfFlag) {
				return;
			}
			bool parentActive = transformComponent.parent == null || transformComponent.parent.gameObject.activeInHierarchy;
			activeSelfFlag = value;
			if (parentActive && !destroyed) {
				Engine.ActivationChanged(this, value);
			}
		}

		internal void SetActiveFlag(bool value)
		{
			activeSelfFlag = value;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			return Engine.AddComponent(this, componentType);
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			Component c = FindOwn(type);
			if (c == null && placeholder && Placeholders.CanAdd(Placeholders.Concrete(type))) {
				c = AddComponent(Placeholders.Concrete(type));
			}
			return c;
		}

		internal Component FindOwn(Type type)
		{
			foreach (Component c in components) {
				if (type.IsInstanceOfType(c) && !c.destroyed) {
					return c;
				}
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			var list = new List<T>();
			foreach (Component c in components) {
				if (c is T && !c.destroyed) {
					list.Add((T)(object)c);
				}
			}
			return list.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			Component c = FindInChildren(this, typeof(T), includeInactive);
			if (c == null && placeholder && Placeholders.CanAdd(typeof(T))) {
				c = AddComponent(typeof(T));
			}
			return (T)(object)c;
		}

		static Component FindInChildren(GameObject go, Type type, bool includeInactive)
		{
			if (!includeInactive && !go.activeInHierarchy) {
				return null;
			}
			Component own = go.FindOwn(type);
			if (own != null) {
				return own;
			}
			foreach (Transform child in go.transform.children) {
				Component c = FindInChildren(child.gameObject, type, includeInactive);
				if (c != null) {
					return c;
				}
			}
			return null;
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var list = new List<T>();
			GetComponentsInChildren(includeInactive, list);
			return list.ToArray();
		}

		public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
		{
			result.Clear();
			Collect(this, includeInactive, result);
			if (result.Count == 0 && placeholder && Placeholders.CanAdd(typeof(T)) && typeof(T) != typeof(Component)
				&& typeof(T) != typeof(Behaviour) && typeof(T) != typeof(MonoBehaviour)) {
				// Parts made from prefabs under a placeholder carry it, as a list's items would; else a new placeholder child, named by
				// its index as list items are.
				var parts = transform.children.Select(t => t.gameObject).Where(g => g.placeholder && (includeInactive || g.activeSelf)).ToList();
				if (parts.Count == 0) {
					parts.Add(Placeholders.Create(transform.childCount.ToString(), transform));
				}
				foreach (var part in parts) {
					result.Add((T)(object)part.AddComponent(typeof(T)));
				}
			}
		}

		static void Collect<T>(GameObject go, bool includeInactive, List<T> result)
		{
			if (!includeInactive && !go.activeInHierarchy) {
				return;
			}
			foreach (Component c in go.components) {
				if (c is T && !c.destroyed) {
					result.Add((T)(object)c);
				}
			}
			foreach (Transform child in go.transform.children) {
				Collect(child.gameObject, includeInactive, result);
			}
		}

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			if (activeInHierarchy) {
				foreach (Component c in components.ToArray()) {
					if (c is MonoBehaviour && !c.destroyed && Messages.Call(c, methodName, value, true)) {
						received = true;
					}
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver) {
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		public static GameObject Find(string name)
		{
			return Engine.FindGameObject(name);
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject go in Engine.AllGameObjects()) {
				if (go.activeInHierarchy && go.tag == tag) {
					return go;
				}
			}
			return null;
		}
	}

	public enum SendMessageOptions
	{
		RequireReceiver,
		DontRequireReceiver
	}
}
