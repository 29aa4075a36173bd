// Stand-in for NGUI: EventDelegate (a callback or a method of a script called by name with parameters).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

[Serializable]
public class EventDelegate
{
	public delegate void Callback();

	// One argument of a method called by name: the value set, else the object (or its component of the expected type).
	[Serializable]
	public class Parameter
	{
		public UnityEngine.Object obj;
		internal Type expectedType = typeof(void);
		object valueField;
		bool valueSet;

		public object value {
			get {
				if (valueSet) {
					return valueField;
				}
				if (obj == null) {
					return null;
				}
				if (obj is GameObject && typeof(Component).IsAssignableFrom(expectedType)) {
					return ((GameObject)obj).GetComponent(expectedType);
				}
				if (obj is Component && expectedType == typeof(GameObject)) {
					return ((Component)obj).gameObject;
				}
				return obj;
			}
			set {
				valueField = value;
				valueSet = true;
			}
		}
	}

	MonoBehaviour target;
	string methodName;
	Callback callback;
	MethodInfo method;
	public Parameter[] parameters;
	public bool oneShot;

	public EventDelegate(Callback call)
	{
		callback = call;
		if (call != null) {
			target = call.Target as MonoBehaviour;
			methodName = call.Method.Name;
		}
	}

	// Calls target.methodName (public or not); parameters gets one slot for each argument of the method.
	public EventDelegate(MonoBehaviour target, string methodName)
	{
		this.target = target;
		this.methodName = methodName;
		if (target == null || string.IsNullOrEmpty(methodName)) {
			return;
		}
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		for (Type t = target.GetType(); t != null && method == null; t = t.BaseType) {
			foreach (MethodInfo m in t.GetMethods(flags)) {
				if (m.Name == methodName && !m.IsGenericMethodDefinition) {
					method = m;
					break;
				}
			}
		}
		if (method == null) {
			Debug.LogError("Could not find method '" + methodName + "' on " + target.GetType());
			return;
		}
		ParameterInfo[] infos = method.GetParameters();
		parameters = new Parameter[infos.Length];
		for (int i = 0; i < infos.Length; i++) {
			parameters[i] = new Parameter { expectedType = infos[i].ParameterType };
		}
	}

	public bool Execute()
	{
		if (callback != null) {
			callback();
			return true;
		}
		if (target == null || method == null) {
			return false;
		}
		object[] args = null;
		if (parameters != null && parameters.Length > 0) {
			args = new object[parameters.Length];
			for (int i = 0; i < parameters.Length; i++) {
				object v = parameters[i].value;
				Type pt = parameters[i].expectedType;
				if (v == null && pt.IsValueType && pt != typeof(void)) {
					v = Activator.CreateInstance(pt);
				}
				args[i] = v;
			}
		}
		try {
			method.Invoke(target, args);
		} catch (TargetInvocationException e) {
			ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw();
		}
		return true;
	}

	// Equal to another delegate (or a Callback) that calls the same method on the same object.
	public override bool Equals(object obj)
	{
		if (obj is Callback) {
			Callback cb = (Callback)obj;
			if (callback != null) {
				return callback.Equals(cb);
			}
			return ReferenceEquals(target, cb.Target) && methodName == cb.Method.Name;
		}
		EventDelegate other = obj as EventDelegate;
		if (other == null) {
			return false;
		}
		if (ReferenceEquals(this, other)) {
			return true;
		}
		if (callback != null || other.callback != null) {
			return callback != null && callback.Equals(other.callback);
		}
		return ReferenceEquals(target, other.target) && methodName == other.methodName;
	}

	public override int GetHashCode()
	{
		return methodName == null ? 0 : methodName.GetHashCode();
	}

	// Runs every delegate of the list; one-shot delegates are taken out after they ran.
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) {
			return;
		}
		for (int i = 0; i < list.Count; ) {
			EventDelegate del = list[i];
			if (del == null) {
				list.RemoveAt(i);
				continue;
			}
			del.Execute();
			if (i >= list.Count) {
				break;
			}
			if (!ReferenceEquals(list[i], del)) {
				continue;
			}
			if (del.oneShot) {
				list.RemoveAt(i);
				continue;
			}
			i++;
		}
	}

	public static EventDelegate Set(List<EventDelegate> list, Callback callback)
	{
		if (list == null) {
			return null;
		}
		var del = new EventDelegate(callback);
		list.Clear();
		list.Add(del);
		return del;
	}

	public static void Set(List<EventDelegate> list, EventDelegate del)
	{
		if (list == null) {
			return;
		}
		list.Clear();
		list.Add(del);
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		return Add(list, callback, false);
	}

	// Adds the callback unless the list has it already (then that one is returned).
	public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
	{
		if (list == null) {
			return null;
		}
		foreach (EventDelegate existing in list) {
			if (existing != null && existing.Equals(callback)) {
				return existing;
			}
		}
		var del = new EventDelegate(callback);
		del.oneShot = oneShot;
		list.Add(del);
		return del;
	}

	public static bool Remove(List<EventDelegate> list, EventDelegate ev)
	{
		if (list == null) {
			return false;
		}
		for (int i = 0; i < list.Count; i++) {
			if (list[i] != null && list[i].Equals(ev)) {
				list.RemoveAt(i);
				return true;
			}
		}
		return false;
	}
}
