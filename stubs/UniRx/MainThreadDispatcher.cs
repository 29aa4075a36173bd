// Stand-in for UniRx: MainThreadDispatcher, the hidden object whose frames drive timers, EveryUpdate and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
	internal sealed class MainThreadDispatcher : MonoBehaviour
	{
		sealed class Tick : IDisposable
		{
			public Action action;

			public void Dispose() {
				action = null;
			}
		}

		static MainThreadDispatcher instance;

		readonly List<Tick> ticks = new List<Tick>();

		static MainThreadDispatcher Instance {
			get {
				if (instance == null) {
					var go = new GameObject("MainThreadDispatcher");
					DontDestroyOnLoad(go);
					instance = go.AddComponent<MainThreadDispatcher>();
				}
				return instance;
			}
		}

		// Calls the action on each frame's Update from the next one on, until the result is disposed.
		internal static IDisposable EveryFrame(Action action) {
			var tick = new Tick { action = action };
			Instance.ticks.Add(tick);
			return tick;
		}

		internal static Coroutine Run(IEnumerator routine) {
			return Instance.StartCoroutine(routine);
		}

		void Update() {
			ticks.RemoveAll(t => t.action == null);
			foreach (var tick in ticks.ToArray()) {
				var action = tick.action;
				if (action == null) {
					continue;
				}
				try {
					action();
				} catch (Exception e) {
					Debug.LogException(e);
				}
			}
		}
	}
}
