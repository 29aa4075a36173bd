// Stand-in for UnityEngine.EventSystems: handler interfaces and ExecuteEvents.Execute.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler
	{
	}

	public class BaseEventData
	{
	}

	public static class ExecuteEvents
	{
		public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

		// Calls functor on each active and enabled component of target that implements T.
		public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
		{
			if (target == null) {
				return false;
			}
			var handlers = new List<T>();
			foreach (Component c in target.GetComponents<Component>()) {
				Behaviour b = c as Behaviour;
				if (c is T && (b == null || b.isActiveAndEnabled)) {
					handlers.Add((T)(object)c);
				}
			}
			foreach (T handler in handlers) {
				try {
					functor(handler, eventData);
				} catch (System.Exception e) {
					Debug.LogException(e);
				}
			}
			return handlers.Count > 0;
		}
	}
}
