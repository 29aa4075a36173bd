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

	[Serializable]
	public class Parameter
	{
		public UnityEngine.Object obj;
		public string field;
		public Type expectedType = typeof(void);
		object valueField;
		bool valueSet;

		public Parameter()
		{
		}

		public Parameter(UnityEngine.Object obj, string field)
		{
			this.obj = obj;
			this.field = field;
		}

		public Parameter(object value)
		{
			this.value = value;
		}

		public object value {
			get {
				if (valueSet) {
					return valueField;
				}
				if (obj == null) {
					return null;
				}
				object source = obj;
				if (obj is GameObject && expectedType != null && typeof(Component).IsAssignableFrom(expectedType)) {
					source = ((GameObject)obj).GetComponent(expectedType);
				} else if (obj is Component && expectedType == typeof(GameObject)) {
					source = ((Component)obj).gameObject;
				}
				if (string.IsNullOrEmpty(this.field) || source == null) {
					return source;
				}
				const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
				FieldInfo f = source.GetType().GetField(this.field, flags);
				if (f != null) {
					return f.GetValue(source);
				}
				PropertyInfo p = source.GetType().GetProperty(this.field, flags);
				return p == null ? null : p.GetValue(source, null);
			}
			set {
				valueField = value;
				valueSet = true;
			}
		}

		public Type type {
			get { return expectedType; }
		}
	}

	MonoBehaviour targetField;
	string methodNameField;
	Callback callback;
	MethodInfo method;
	public Parameter[] parameters;
	public bool oneShot;

	public EventDelegate()
	{
	}

	public EventDelegate(Callback call)
	{
		Set(call);
	}

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		Set(target, methodName);
	}

	public MonoBehaviour target {
		get { return targetField; }
		set {
			targetField = value;
			callback = null;
			Bind();
		}
	}

	public string methodName {
		get { return methodNameField; }
		set {
			methodNameField = value;
			callback = null;
			Bind();
		}
	}

	public bool isValid {
		get { return callback != null || (targetField != null && method != null); }
	}

	public bool isEnabled {
		get {
			if (callback != null) {
				return true;
			}
			return targetField != null && targetField.enabled;
		}
	}

	public void Set(Callback call)
	{
		Clear();
		callback = call;
		if (call != null) {
			targetField = call.Target as MonoBehaviour;
			methodNameField = call.Method.Name;
		}
	}

	public void Set(MonoBehaviour target, string methodName)
	{
		Clear();
		targetField = target;
		methodNameField = methodName;
		Bind();
	}

	public void Clear()
	{
		targetField = null;
		methodNameField = null;
		callback = null;
		method = null;
		parameters = null;
	}

	// Finds the named method on the target and makes one parameter slot for each of its arguments.
	void Bind()
	{
		method = null;
		if (callback != null || targetField == null || string.IsNullOrEmpty(methodNameField)) {
			return;
		}
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		for (Type t = targetField.GetType(); t != null && method == null; t = t.BaseType) {
			foreach (MethodInfo m in t.GetMethods(flags | BindingFlags.DeclaredOnly)) {
				if (m.Name == methodNameField && !m.IsGenericMethodDefinition) {
					method = m;
					break;
				}
			}
		}
		if (method == null) {
			Debug.LogError("Could not find method '" + methodNameField + "' on " + targetField.GetType());
			return;
		}
		ParameterInfo[] infos = method.GetParameters();
		Parameter[] old = parameters;
		parameters = new Parameter[infos.Length];
		for (int i = 0; i < infos.Length; i++) {
			parameters[i] = old != null && i < old.Length && old[i] != null ? old[i] : new Parameter();
			parameters[i].expectedType = infos[i].ParameterType;
		}
	}

	public bool Execute()
	{
		if (callback != null) {
			callback();
			return true;
		}
		if (targetField == null || method == null) {
			return false;
		}
		object[] args = null;
		if (parameters != null && parameters.Length > 0) {
			args = new object[parameters.Length];
			for (int i = 0; i < parameters.Length; i++) {
				object v = parameters[i].value;
				Type pt = parameters[i].expectedType;
				if (v == null && pt != null && pt.IsValueType && pt != typeof(void)) {
					v = Activator.CreateInstance(pt);
				}
				args[i] = v;
			}
		}
		try {
			method.Invoke(targetField, args);
		} catch (TargetInvocationException e) {
			ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw();
		}
		return true;
	}

	public override bool Equals(object obj)
	{
		if (obj == null) {
			return !isValid;
		}
		if (obj is Callback) {
			Callback cb = (Callback)obj;
			if (callback != null) {
				return callback.Equals(cb);
			}
			return ReferenceEquals(targetField, cb.Target) && methodNameField == cb.Method.Name;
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
		return ReferenceEquals(targetField, other.targetField) && methodNameField == other.methodNameField;
	}

	public override int GetHashCode()
	{
		return methodNameField == null ? 0 : methodNameField.GetHashCode();
	}

	public override string ToString()
	{
		if (targetField != null) {
			return targetField.GetType().Name + "/" + methodNameField;
		}
		return methodNameField == null ? "[delegate]" : "[delegate] " + methodNameField;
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

	public static bool IsValid(List<EventDelegate> list)
	{
		if (list == null) {
			return false;
		}
		foreach (EventDelegate del in list) {
			if (del != null && del.isValid) {
				return true;
			}
		}
		return false;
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

	public static void Add(List<EventDelegate> list, EventDelegate ev)
	{
		Add(list, ev, ev.oneShot);
	}

	public static void Add(List<EventDelegate> list, EventDelegate ev, bool oneShot)
	{
		if (list == null) {
			return;
		}
		foreach (EventDelegate existing in list) {
			if (existing != null && existing.Equals(ev)) {
				return;
			}
		}
		ev.oneShot = oneShot;
		list.Add(ev);
	}

	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		if (list == null) {
			return false;
		}
		for (int i = 0; i < list.Count; i++) {
			if (list[i] != null && list[i].Equals(callback)) {
				list.RemoveAt(i);
				return true;
			}
		}
		return false;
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
