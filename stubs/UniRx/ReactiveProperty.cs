// Stand-in for UniRx: ReactiveProperty, a value that tells its subscribers of changes.
using System;
using System.Collections.Generic;

namespace UniRx
{
	// Subscribers get the current value at once, then every change.
	[Serializable]
	public class ReactiveProperty<T> : IObservable<T>, IDisposable
	{
		T value;
		readonly Subject<T> changes = new Subject<T>();

		public ReactiveProperty() {
		}

		public ReactiveProperty(T initialValue) {
			value = initialValue;
		}

		public T Value {
			get { return value; }
			set {
				if (EqualityComparer<T>.Default.Equals(this.value, value)) {
					return;
				}
				SetValueAndForceNotify(value);
			}
		}

		public void SetValueAndForceNotify(T value) {
			this.value = value;
			changes.OnNext(value);
		}

		public IDisposable Subscribe(IObserver<T> observer) {
			observer.OnNext(value);
			return changes.Subscribe(observer);
		}

		public void Dispose() {
			changes.OnCompleted();
		}

		public override string ToString() {
			return value == null ? "(null)" : value.ToString();
		}
	}

	[Serializable]
	public class IntReactiveProperty : ReactiveProperty<int>
	{
		public IntReactiveProperty() {
		}

		public IntReactiveProperty(int initialValue) : base(initialValue) {
		}
	}
}
