// Stand-in for UnityEngine: Instantiate's copying of objects and hierarchies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		internal static Transform TransformOf(Object o)
		{
			GameObject go = o as GameObject;
			if (go != null) {
				return go.transform;
			}
			Component c = o as Component;
			return c == null ? null : c.transform;
		}

		internal static Object Clone(Object original, Transform parent)
		{
			if (original == null) {
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject go = original as GameObject;
			Component comp = original as Component;
			if (go == null && comp == null) {
				return CloneAsset(original);
			}
			GameObject source = go ?? comp.gameObject;
			var map = new Dictionary<Object, Object>();
			GameObject clone = CopyTree(source, null, map);
			clone.name = source.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map) {
				if (pair.Key is Component && !(pair.Key is Transform)) {
					CopyFields(pair.Key, pair.Value, map);
				}
			}
			if (parent != null) {
				clone.transform.SetParent(parent, false);
			}
			if (clone.activeInHierarchy) {
				Engine.ActivationChanged(clone, true);
			}
			return go != null ? clone : map[comp];
		}

		static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			var clone = new GameObject(source.name);
			if (parent != null) {
				Engine.Reparent(clone.transform, parent);
			}
			clone.placeholder = source.placeholder;
			clone.placeholderFor = source.placeholderFor;
			clone.layer = source.layer;
			clone.tag = source.tag;
			clone.SetActiveFlag(source.activeSelf);
			Transform st = source.transform;
			Transform ct = clone.transform;
			ct.localPosition = st.localPosition;
			ct.localRotation = st.localRotation;
			ct.localScale = st.localScale;
			map[source] = clone;
			map[st] = ct;
			foreach (Component c in source.components) {
				if (!(c is Transform) && !c.destroyed) {
					Component copy = Engine.CreateComponent(clone, c.GetType());
					Behaviour b = c as Behaviour;
					if (b != null) {
						((Behaviour)copy).SetEnabledFlag(b.enabled);
					}
					map[c] = copy;
				}
			}
			foreach (Transform child in st.children) {
				if (!child.destroyed) {
					CopyTree(child.gameObject, ct, map);
				}
			}
			return clone;
		}

		static Object CloneAsset(Object original)
		{
			var copy = (Object)NewInstance(original.GetType());
			CopyFields(original, copy, null);
			copy.name = original.name + "(Clone)";
			return copy;
		}

		static void CopyFields(object from, object to, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in Placeholders.SerializedFields(from.GetType())) {
				if (IsCopyable(f.FieldType)) {
					f.SetValue(to, CopyValue(f.GetValue(from), map));
				}
			}
		}

		static bool IsCopyable(Type t)
		{
			if (t.IsArray) {
				return t.GetArrayRank() == 1 && IsCopyable(t.GetElementType());
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
				return IsCopyable(t.GetGenericArguments()[0]);
			}
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) {
				return true;
			}
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.IsGenericType) {
				return false;
			}
			return t.IsValueType || t.IsSerializable;
		}

		static object CopyValue(object value, Dictionary<Object, Object> map)
		{
			if (value == null) {
				return null;
			}
			Object o = value as Object;
			if (o != null) {
				Object mapped;
				return map != null && map.TryGetValue(o, out mapped) ? mapped : o;
			}
			Type t = value.GetType();
			if (t.IsPrimitive || t.IsEnum || value is string) {
				return value;
			}
			Array array = value as Array;
			if (array != null) {
				Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) {
					copy.SetValue(CopyValue(array.GetValue(i), map), i);
				}
				return copy;
			}
			IList list = value as IList;
			if (list != null) {
				var copy = (IList)Activator.CreateInstance(t);
				foreach (object item in list) {
					copy.Add(CopyValue(item, map));
				}
				return copy;
			}
			if (t.IsValueType) {
				return value;
			}
			object instance = NewInstance(t);
			CopyFields(value, instance, map);
			return instance;
		}

		static object NewInstance(Type t)
		{
			try {
				return Activator.CreateInstance(t, true);
			} catch (MissingMethodException) {
				return RuntimeHelpers.GetUninitializedObject(t);
			}
		}
	}
}
