// Stand-in for UniRx.Triggers: components that turn a GameObject's Update, OnDisable and OnDestroy into streams.
using System;
using UnityEngine;

namespace UniRx.Triggers
{
	public class ObservableUpdateTrigger : MonoBehaviour
	{
		Subject<Unit> update;

		void Update() {
			if (update != null) {
				update.OnNext(Unit.Default);
			}
		}

		void OnDestroy() {
			if (update != null) {
				update.OnCompleted();
			}
		}

		public IObservable<Unit> UpdateAsObservable() {
			return update ?? (update = new Subject<Unit>());
		}
	}

	public class ObservableDisableTrigger : MonoBehaviour
	{
		Subject<Unit> disable;

		void OnDisable() {
			if (disable != null) {
				disable.OnNext(Unit.Default);
			}
		}

		void OnDestroy() {
			if (disable != null) {
				disable.OnCompleted();
			}
		}

		public IObservable<Unit> OnDisableAsObservable() {
			return disable ?? (disable = new Subject<Unit>());
		}
	}

	// Disposes what was added to it when its GameObject is destroyed.
	public class ObservableDestroyTrigger : MonoBehaviour
	{
		readonly CompositeDisposable disposables = new CompositeDisposable();
		bool destroyed;

		void OnDestroy() {
			destroyed = true;
			disposables.Dispose();
		}

		public void AddDisposableOnDestroy(IDisposable disposable) {
			if (destroyed) {
				disposable.Dispose();
			} else {
				disposables.Add(disposable);
			}
		}
	}

	public static class ObservableTriggerExtensions
	{
		static T GetOrAdd<T>(GameObject gameObject) where T : Component {
			var trigger = gameObject.GetComponent<T>();
			if (trigger == null) {
				trigger = gameObject.AddComponent<T>();
			}
			return trigger;
		}

		public static IObservable<Unit> UpdateAsObservable(this Component component) {
			if (component == null || component.gameObject == null) {
				return Observable.Empty<Unit>();
			}
			return component.gameObject.UpdateAsObservable();
		}

		public static IObservable<Unit> UpdateAsObservable(this GameObject gameObject) {
			if (gameObject == null) {
				return Observable.Empty<Unit>();
			}
			return GetOrAdd<ObservableUpdateTrigger>(gameObject).UpdateAsObservable();
		}

		public static IObservable<Unit> OnDisableAsObservable(this Component component) {
			if (component == null || component.gameObject == null) {
				return Observable.Empty<Unit>();
			}
			return component.gameObject.OnDisableAsObservable();
		}

		public static IObservable<Unit> OnDisableAsObservable(this GameObject gameObject) {
			if (gameObject == null) {
				return Observable.Empty<Unit>();
			}
			return GetOrAdd<ObservableDisableTrigger>(gameObject).OnDisableAsObservable();
		}
	}
}
