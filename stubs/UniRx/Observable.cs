// Stand-in for UniRx: Observable factories (Create, Return, Empty, FromEvent, Merge, Zip, WhenAll).
using System;
using System.Collections.Generic;

namespace UniRx
{
	internal sealed class AnonymousObservable<T> : IObservable<T>
	{
		readonly Func<IObserver<T>, IDisposable> subscribe;

		public AnonymousObservable(Func<IObserver<T>, IDisposable> subscribe) {
			this.subscribe = subscribe;
		}

		public IDisposable Subscribe(IObserver<T> observer) {
			var guarded = new AnonymousObserver<T>(observer.OnNext, observer.OnError, observer.OnCompleted);
			return subscribe(guarded) ?? Disposable.Empty;
		}
	}

	public static partial class Observable
	{
		public static IObservable<T> Create<T>(Func<IObserver<T>, IDisposable> subscribe) {
			return new AnonymousObservable<T>(subscribe);
		}

		public static IObservable<T> Return<T>(T value) {
			return Create<T>(observer => {
				observer.OnNext(value);
				observer.OnCompleted();
				return Disposable.Empty;
			});
		}

		public static IObservable<T> Empty<T>() {
			return Create<T>(observer => {
				observer.OnCompleted();
				return Disposable.Empty;
			});
		}

		public static IObservable<T> FromEvent<T>(Action<Action<T>> addHandler, Action<Action<T>> removeHandler) {
			return Create<T>(observer => {
				Action<T> handler = observer.OnNext;
				addHandler(handler);
				return Disposable.Create(() => removeHandler(handler));
			});
		}

		public static IObservable<T> Merge<T>(params IObservable<T>[] sources) {
			return Merge((IEnumerable<IObservable<T>>)sources);
		}

		// Passes on every value of every source; completes when all sources have completed.
		public static IObservable<T> Merge<T>(this IEnumerable<IObservable<T>> sources) {
			return Create<T>(observer => {
				var list = new List<IObservable<T>>(sources);
				var group = new CompositeDisposable();
				int left = list.Count;
				if (left == 0) {
					observer.OnCompleted();
					return group;
				}
				foreach (var source in list) {
					group.Add(source.Subscribe(observer.OnNext, e => { group.Dispose(); observer.OnError(e); }, () => {
						if (--left == 0) {
							observer.OnCompleted();
						}
					}));
				}
				return group;
			});
		}

		public static IObservable<T> Merge<T>(this IObservable<T> first, params IObservable<T>[] others) {
			var all = new List<IObservable<T>> { first };
			all.AddRange(others);
			return Merge(all);
		}

		// Pairs the n-th values of all sources into one list each.
		public static IObservable<IList<T>> Zip<T>(IEnumerable<IObservable<T>> sources) {
			return Create<IList<T>>(observer => {
				var list = new List<IObservable<T>>(sources);
				var group = new CompositeDisposable();
				int count = list.Count;
				if (count == 0) {
					observer.OnCompleted();
					return group;
				}
				var queues = new Queue<T>[count];
				var done = new bool[count];
				for (int i = 0; i < count; i++) {
					queues[i] = new Queue<T>();
				}
				for (int i = 0; i < count; i++) {
					int index = i;
					group.Add(list[i].Subscribe(value => {
						queues[index].Enqueue(value);
						foreach (var q in queues) {
							if (q.Count == 0) {
								return;
							}
						}
						var row = new List<T>(count);
						foreach (var q in queues) {
							row.Add(q.Dequeue());
						}
						observer.OnNext(row);
						for (int k = 0; k < count; k++) {
							if (done[k] && queues[k].Count == 0) {
								observer.OnCompleted();
								return;
							}
						}
					}, e => { group.Dispose(); observer.OnError(e); }, () => {
						done[index] = true;
						if (queues[index].Count == 0) {
							observer.OnCompleted();
						}
					}));
				}
				return group;
			});
		}

		public static IObservable<IList<T>> Zip<T>(params IObservable<T>[] sources) {
			return Zip((IEnumerable<IObservable<T>>)sources);
		}

		// One Unit once every source has completed.
		public static IObservable<Unit> WhenAll(params IObservable<Unit>[] sources) {
			return WhenAll((IEnumerable<IObservable<Unit>>)sources);
		}

		public static IObservable<Unit> WhenAll(IEnumerable<IObservable<Unit>> sources) {
			return Create<Unit>(observer => {
				var list = new List<IObservable<Unit>>(sources);
				var group = new CompositeDisposable();
				int left = list.Count;
				if (left == 0) {
					observer.OnNext(Unit.Default);
					observer.OnCompleted();
					return group;
				}
				foreach (var source in list) {
					group.Add(source.Subscribe(_ => { }, e => { group.Dispose(); observer.OnError(e); }, () => {
						if (--left == 0) {
							observer.OnNext(Unit.Default);
							observer.OnCompleted();
						}
					}));
				}
				return group;
			});
		}
	}
}
