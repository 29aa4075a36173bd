// Stand-in for UnityEngine: the base Object (names, cloning, destruction, lookup, null semantics).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		static int nextInstanceId = 1;

		string objectName = "";
		readonly int instanceId = nextInstanceId++;
		internal bool destroyed;
		internal bool destroyPending;

		public virtual string name {
			get { return objectName; }
			set { objectName = value; }
		}

		public int GetInstanceID()
		{
			return instanceId;
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		static bool IsNull(Object o)
		{
			return ReferenceEquals(o, null) || o.destroyed;
		}

		// A destroyed object equals null; two references are equal only when they are the same object.
		public static bool operator ==(Object a, Object b)
		{
			bool an = ReferenceEquals(a, null);
			bool bn = ReferenceEquals(b, null);
			if (an && bn) {
				return true;
			}
			if (an) {
				return b.destroyed;
			}
			if (bn) {
				return a.destroyed;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return !IsNull(o);
		}

		public override bool Equals(object other)
		{
			if (other != null && !(other is Object)) {
				return false;
			}
			return this == (Object)other;
		}

		public override int GetHashCode()
		{
			return instanceId;
		}

		public static Object Instantiate(Object original)
		{
			return Cloner.Clone(original, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object clone = Cloner.Clone(original, null);
			Transform t = Cloner.TransformOf(clone);
			if (t != null) {
				t.position = position;
				t.rotation = rotation;
			}
			return clone;
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Cloner.Clone(original, null);
		}

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) {
				return;
			}
			Engine.ScheduleDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (IsNull(obj)) {
				return;
			}
			Engine.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			Transform t = Cloner.TransformOf(target);
			if (t != null && t.parent == null) {
				Engine.MoveToDontDestroy(t.gameObject);
			}
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindAll(typeof(T)).FirstOrDefault();
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return FindAll(typeof(T)).Cast<T>().ToArray();
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			return FindAll(type);
		}

		static Object[] FindAll(Type type)
		{
			var found = new List<Object>();
			foreach (GameObject go in Engine.AllGameObjects()) {
				if (!go.activeInHierarchy) {
					continue;
				}
				if (type.IsAssignableFrom(typeof(GameObject))) {
					found.Add(go);
				}
				foreach (Component c in go.components) {
					if (type.IsInstanceOfType(c) && !c.destroyed) {
						found.Add(c);
					}
				}
			}
			return found.ToArray();
		}
	}
}
