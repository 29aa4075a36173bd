// Stand-in for UnityEngine: blank placeholder objects for scenes and prefabs that are not there.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Placeholders
	{
		// A running tween (iTween) is added by its start, never held by a prefab.
		internal static bool CanAdd(Type type)
		{
			return typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !type.IsInterface
				&& !type.ContainsGenericParameters && type != typeof(Transform) && type != typeof(iTween);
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

		// Fills each empty component or GameObject field with a component of that type above, or a placeholder child carrying that
		// type; an empty list or array becomes an empty one and a [Serializable] class is made and filled the same way, as Unity
		// deserializes them.
		internal static void Fill(Component c)
		{
			Fill(c, c.GetType(), c.transform, 0);
		}

		// A placeholder asset (no object to hold children): its empty lists and arrays become empty ones.
		internal static void Fill(ScriptableObject asset)
		{
			Fill(asset, asset.GetType(), null, 0);
		}

		static void Fill(object target, Type type, Transform parent, int depth)
		{
			foreach (FieldInfo f in SerializedFields(type)) {
				Type ft = f.FieldType;
				object current = f.GetValue(target);
				if (ft.IsValueType && IsSerializableClass(ft) && depth < 5 && parent != null) {
					Fill(current, ft, Create(f.Name, parent).transform, depth + 1);
					f.SetValue(target, current);
					continue;
				}
				if (!ReferenceEquals(current, null)) {
					continue;
				}
				if (ft.IsArray) {
					f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
					continue;
				}
				if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) {
					f.SetValue(target, Activator.CreateInstance(ft));
					continue;
				}
				if (IsSerializableClass(ft)) {
					if (depth < 5 && parent != null) {
						object nested = Activator.CreateInstance(ft);
						f.SetValue(target, nested);
						Fill(nested, ft, Create(f.Name, parent).transform, depth + 1);
					}
					continue;
				}
				bool isObject = ft == typeof(GameObject) || ft == typeof(Transform) || CanAdd(ft);
				if (!isObject || parent == null || (CanAdd(ft) && InChain(parent, ft))) {
					continue;
				}
				Component above = CanAdd(ft) ? Above(parent.parentTransform, ft) : null;
				if (above != null) {
					f.SetValue(target, above);
					continue;
				}
				GameObject child = Create(f.Name, parent);
				child.placeholderFor = ft;
				object value;
				if (ft == typeof(GameObject)) {
					value = child;
				} else if (ft == typeof(Transform)) {
					value = child.transform;
				} else {
					value = child.AddComponent(ft);
				}
				f.SetValue(target, value);
			}
		}

		// A component of that type on an object above: a prefab's part refers to the prefab's own component.
		static Component Above(Transform t, Type type)
		{
			for (; t != null; t = t.parentTransform) {
				Component found = t.gameObject.FindOwn(type);
				if (found != null) {
					return found;
				}
			}
			return null;
		}

		static bool IsSerializableClass(Type type)
		{
			return (type.IsClass || (type.IsValueType && !type.IsPrimitive && !type.IsEnum)) && type.IsSerializable && !type.IsAbstract && !type.IsGenericType && !typeof(Object).IsAssignableFrom(type)
				&& !typeof(Delegate).IsAssignableFrom(type) && (type.IsValueType || type.GetConstructor(Type.EmptyTypes) != null)
				&& (type.Namespace == null || !(type.Namespace.StartsWith("System") || type.Namespace.StartsWith("UnityEngine")));
		}

		// The concrete type a prefab would carry for an abstract one that is asked for (a collider is a box).
		internal static Type Concrete(Type type)
		{
			return type == typeof(Collider) ? typeof(BoxCollider) : type == typeof(Collider2D) ? typeof(BoxCollider2D) : type;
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
