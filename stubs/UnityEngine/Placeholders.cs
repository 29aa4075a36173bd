// Stand-in for UnityEngine: blank placeholder objects for scenes and prefabs that are not there.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Placeholders
	{
		internal static bool CanAdd(Type type)
		{
			return typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !type.IsInterface
				&& !type.ContainsGenericParameters && type != typeof(Transform);
		}

		// A placeholder GameObject in the active scene, or an asset (in no scene) when asset is true.
		internal static GameObject Create(string name, Transform parent, bool asset = false)
		{
			var go = new GameObject(name);
			go.placeholder = true;
			if (asset) {
				Engine.RemoveRoot(go);
				go.sceneData = null;
			}
			if (parent != null) {
				go.transform.SetParent(parent, false);
			}
			return go;
		}

		internal static bool IsSerialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) {
				return false;
			}
			if (f.IsPublic) {
				return true;
			}
			foreach (object a in f.GetCustomAttributes(false)) {
				if (a.GetType().Name == "SerializeField") {
					return true;
				}
			}
			return false;
		}

		internal static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(flags)) {
					if (IsSerialized(f)) {
						yield return f;
					}
				}
			}
		}

		// Fills each empty component or GameObject field with a placeholder child carrying that type, and each empty array or list with an empty one.
		internal static void Fill(Component c)
		{
			foreach (FieldInfo f in SerializedFields(c.GetType())) {
				Type ft = f.FieldType;
				if ((ft.IsArray || (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))) && ReferenceEquals(f.GetValue(c), null)) {
					f.SetValue(c, ft.IsArray ? Array.CreateInstance(ft.GetElementType(), 0) : Activator.CreateInstance(ft));
					continue;
				}
				bool isObject = ft == typeof(GameObject) || ft == typeof(Transform) || CanAdd(ft);
				if (!isObject || !ReferenceEquals(f.GetValue(c), null) || (CanAdd(ft) && InChain(c.transform, ft))) {
					continue;
				}
				GameObject child = Create(f.Name, c.transform);
				child.placeholderFor = ft;
				object value;
				if (ft == typeof(GameObject)) {
					value = child;
				} else if (ft == typeof(Transform)) {
					value = child.transform;
				} else {
					value = child.AddComponent(ft);
				}
				f.SetValue(c, value);
			}
		}

		// True when this object or one above it was made to carry the same type (stops endless nesting).
		static bool InChain(Transform t, Type type)
		{
			for (; t != null; t = t.parentTransform) {
				if (t.gameObject.placeholderFor == type) {
					return true;
				}
			}
			return false;
		}
	}
}
