// Stand-in for UnityEngine: calling script methods by name (lifecycle methods, SendMessage, Invoke).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

		// argCount -1 takes a method of 0 or 1 parameters.
		internal static MethodInfo Find(Type type, string name, int argCount)
		{
			var key = (type, name, argCount);
			MethodInfo found;
			if (cache.TryGetValue(key, out found)) {
				return found;
			}
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = type; t != null && found == null; t = t.BaseType) {
				foreach (MethodInfo m in t.GetMethods(flags)) {
					if (m.Name != name || m.IsGenericMethodDefinition) {
						continue;
					}
					int n = m.GetParameters().Length;
					if (n == argCount || (argCount < 0 && n <= 1)) {
						found = m;
						break;
					}
				}
			}
			cache[key] = found;
			return found;
		}

		internal static object Lifecycle(object target, string name)
		{
			MethodInfo m = Find(target.GetType(), name, 0);
			if (m == null) {
				return null;
			}
			return Invoke(m, target, null);
		}

		// Calls a method of 0 or 1 parameters, passing value to the 1-parameter form; false when there is none.
		internal static bool Call(object target, string name, object value, bool passValue)
		{
			MethodInfo m = null;
			if (passValue && value != null) {
				m = Find(target.GetType(), name, 1);
			}
			if (m == null) {
				m = Find(target.GetType(), name, -1);
			}
			if (m == null) {
				return false;
			}
			object[] args = null;
			if (m.GetParameters().Length == 1) {
				Type pt = m.GetParameters()[0].ParameterType;
				object arg = passValue ? value : null;
				if (arg == null && pt.IsValueType) {
					arg = Activator.CreateInstance(pt);
				} else if (arg is string && pt.IsPrimitive) {
					arg = Convert.ChangeType(arg, pt, System.Globalization.CultureInfo.InvariantCulture);
				}
				args = new[] { arg };
			}
			Invoke(m, target, args);
			return true;
		}

		static object Invoke(MethodInfo m, object target, object[] args)
		{
			try {
				return m.Invoke(target, args);
			} catch (TargetInvocationException e) {
				Debug.LogException(e.InnerException ?? e);
			} catch (ArgumentException e) {
				Debug.LogException(e);
			}
			return null;
		}
	}
}
