// Stand-in for UniRx: the stream operators that need no clock (Select, Where, Take, SelectMany, Publish ...).
using System;
using System.Collections.Generic;

namespace UniRx
{
	public static partial class Observable
	{
		public static IObservable<T> AsObservable<T>(this IObservable<T> source) {
			return Create<T>(observer => source.Subscribe(observer));
		}

		public static IObservable<Unit> AsUnitObservable<T>(this IObservable<T> source) {
			return source.Select(_ => Unit.Default);
		}

		public static IObservable<TResult> Select<T, TResult>(this IObservable<T> source, Func<T, TResult> selector) {
			return Create<TResult>(observer => source.Subscribe(x => observer.OnNext(selector(x)), observer.OnError, observer.OnCompleted));
		}

		public static IObservable<TResult> Select<T, TResult>(this IObservable<T> source, Func<T, int, TResult> selector) {
			return Create<TResult>(observer => {
				int index = 0;
				return source.Subscribe(x => observer.OnNext(selector(x, index++)), observer.OnError, observer.OnCompleted);
			});
		}

		public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) {
			return Create<T>(observer => source.Subscribe(x => { if (predicate(x)) observer.OnNext(x); }, observer.OnError, observer.OnCompleted));
		}

		public static IObservable<TResult> OfType<T, TResult>(this IObservable<T> source) {
			return Create<TResult>(observer => source.Subscribe(x => { if (x is TResult r) observer.OnNext(r); }, observer.OnError, observer.OnCompleted));
		}

		public static IObservable<T> Take<T>(this IObservable<T> source, int count) {
			if (count <= 0) {
				return Empty<T>();
			}
			return Create<T>(observer => {
				int left = count;
				var subscription = new SingleAssignmentDisposable();
				subscription.Disposable = source.Subscribe(x => {
					if (left <= 0) {
						return;
					}
					left--;
					observer.OnNext(x);
					if (left == 0) {
						subscription.Dispose();
						observer.OnCompleted();
					}
				}, observer.OnError, observer.OnCompleted);
				return subscription;
			});
		}

		public static IObservable<T> First<T>(this IObservable<T> source) {
			return Create<T>(observer => {
				bool got = false;
				var subscription = new SingleAssignmentDisposable();
				subscription.Disposable = source.Subscribe(x => {
					if (got) {
						return;
					}
					got = true;
					subscription.Dispose();
					observer.OnNext(x);
					observer.OnCompleted();
				}, observer.OnError, () => {
					if (!got) {
						observer.OnError(new InvalidOperationException("sequence is empty"));
					}
				});
				return subscription;
			});
		}

		public static IObservable<T> First<T>(this IObservable<T> source, Func<T, bool> predicate) {
			return source.Where(predicate).First();
		}

		public static IObservable<T> Last<T>(this IObservable<T> source) {
			return Create<T>(observer => {
				bool got = false;
				T last = default(T);
				return source.Subscribe(x => { got = true; last = x; }, observer.OnError, () => {
					if (got) {
						observer.OnNext(last);
						observer.OnCompleted();
					} else {
						observer.OnError(new InvalidOperationException("sequence is empty"));
					}
				});
			});
		}

		public static IObservable<T> Skip<T>(this IObservable<T> source, int count) {
			return Create<T>(observer => {
				int left = count;
				return source.Subscribe(x => {
					if (left > 0) {
						left--;
					} else {
						observer.OnNext(x);
					}
				}, observer.OnError, observer.OnCompleted);
			});
		}

		public static IObservable<T> TakeWhile<T>(this IObservable<T> source, Func<T, bool> predicate) {
			return Create<T>(observer => {
				var subscription = new SingleAssignmentDisposable();
				subscription.Disposable = source.Subscribe(x => {
					if (predicate(x)) {
						observer.OnNext(x);
					} else {
						subscription.Dispose();
						observer.OnCompleted();
					}
				}, observer.OnError, observer.OnCompleted);
				return subscription;
			});
		}

		public static IObservable<T> DistinctUntilChanged<T>(this IObservable<T> source) {
			return source.DistinctUntilChanged(x => x);
		}

		public static IObservable<T> DistinctUntilChanged<T, TKey>(this IObservable<T> source, Func<T, TKey> keySelector) {
			return Create<T>(observer => {
				bool hasKey = false;
				TKey lastKey = default(TKey);
				return source.Subscribe(x => {
					var key = keySelector(x);
					if (hasKey && EqualityComparer<TKey>.Default.Equals(lastKey, key)) {
						return;
					}
					hasKey = true;
					lastKey = key;
					observer.OnNext(x);
				}, observer.OnError, observer.OnCompleted);
			});
		}

		public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext) {
			return Create<T>(observer => source.Subscribe(x => { onNext(x); observer.OnNext(x); }, observer.OnError, observer.OnCompleted));
		}

		public static IObservable<T> DoOnSubscribe<T>(this IObservable<T> source, Action onSubscribe) {
			return Create<T>(observer => {
				onSubscribe();
				return source.Subscribe(observer);
			});
		}

		// Runs the action when the stream errors or completes.
		public static IObservable<T> DoOnTerminate<T>(this IObservable<T> source, Action onTerminate) {
			return Create<T>(observer => source.Subscribe(observer.OnNext, e => {
				onTerminate();
				observer.OnError(e);
			}, () => {
				onTerminate();
				observer.OnCompleted();
			}));
		}

		// Runs the action once the stream errors, completes or is disposed.
		public static IObservable<T> Finally<T>(this IObservable<T> source, Action finallyAction) {
			return Create<T>(observer => {
				bool ran = false;
				Action runOnce = () => {
					if (!ran) {
						ran = true;
						finallyAction();
					}
				};
				var subscription = source.Subscribe(observer.OnNext, e => {
					try {
						observer.OnError(e);
					} finally {
						runOnce();
					}
				}, () => {
					try {
						observer.OnCompleted();
					} finally {
						runOnce();
					}
				});
				return Disposable.Create(() => {
					subscription.Dispose();
					runOnce();
				});
			});
		}

		// Swallows an error and completes instead.
		public static IObservable<T> CatchIgnore<T>(this IObservable<T> source) {
			return Create<T>(observer => source.Subscribe(observer.OnNext, _ => observer.OnCompleted(), observer.OnCompleted));
		}

		// Subscribes again after each error.
		public static IObservable<T> OnErrorRetry<T>(this IObservable<T> source) {
			return Create<T>(observer => {
				var current = new SerialDisposable();
				bool disposed = false;
				Action subscribe = null;
				subscribe = () => {
					if (disposed) {
						return;
					}
					current.Disposable = source.Subscribe(observer.OnNext, _ => subscribe(), observer.OnCompleted);
				};
				subscribe();
				return Disposable.Create(() => {
					disposed = true;
					current.Dispose();
				});
			});
		}

		// Each value is mapped to a stream whose values are all passed on; completes when all have completed.
		public static IObservable<TResult> SelectMany<T, TResult>(this IObservable<T> source, Func<T, IObservable<TResult>> selector) {
			return source.SelectMany(selector, (x, y) => y);
		}

		public static IObservable<TResult> SelectMany<T, TCollection, TResult>(this IObservable<T> source, Func<T, IObservable<TCollection>> selector, Func<T, TCollection, TResult> resultSelector) {
			return Create<TResult>(observer => {
				var group = new CompositeDisposable();
				int active = 1;
				Action completeOne = () => {
					if (--active == 0) {
						observer.OnCompleted();
					}
				};
				Action<Exception> fail = e => {
					group.Dispose();
					observer.OnError(e);
				};
				group.Add(source.Subscribe(x => {
					active++;
					group.Add(selector(x).Subscribe(y => observer.OnNext(resultSelector(x, y)), fail, completeOne));
				}, fail, completeOne));
				return group;
			});
		}

		public static IObservable<TOther> SelectMany<T, TOther>(this IObservable<T> source, IObservable<TOther> other) {
			return source.SelectMany(_ => other);
		}

		// After the source completes, continues with the stream made from its last value.
		public static IObservable<TResult> ContinueWith<T, TResult>(this IObservable<T> source, Func<T, IObservable<TResult>> selector) {
			return Create<TResult>(observer => {
				var current = new SerialDisposable();
				var first = new SingleAssignmentDisposable();
				current.Disposable = first;
				bool got = false;
				T last = default(T);
				first.Disposable = source.Subscribe(x => { got = true; last = x; }, observer.OnError, () => {
					if (got) {
						current.Disposable = selector(last).Subscribe(observer);
					} else {
						observer.OnCompleted();
					}
				});
				return current;
			});
		}

		// Runs the action for each value; gives one Unit when the source completes.
		public static IObservable<Unit> ForEachAsync<T>(this IObservable<T> source, Action<T> onNext) {
			return Create<Unit>(observer => source.Subscribe(onNext, observer.OnError, () => {
				observer.OnNext(Unit.Default);
				observer.OnCompleted();
			}));
		}

		// Gathers values until the boundary stream signals, then passes the gathered list on.
		public static IObservable<IList<T>> Buffer<T, TWindowBoundary>(this IObservable<T> source, IObservable<TWindowBoundary> windowBoundaries) {
			return Create<IList<T>>(observer => {
				var list = new List<T>();
				var group = new CompositeDisposable();
				Action<Exception> fail = e => {
					group.Dispose();
					observer.OnError(e);
				};
				Action complete = () => {
					group.Dispose();
					observer.OnNext(list);
					observer.OnCompleted();
				};
				group.Add(source.Subscribe(list.Add, fail, complete));
				group.Add(windowBoundaries.Subscribe(_ => {
					var full = list;
					list = new List<T>();
					observer.OnNext(full);
				}, fail, complete));
				return group;
			});
		}

		// Takes whichever stream gives something first and drops the other.
		public static IObservable<T> Amb<T>(this IObservable<T> source, IObservable<T> second) {
			return Create<T>(observer => {
				int winner = 0;
				var left = new SingleAssignmentDisposable();
				var right = new SingleAssignmentDisposable();
				Func<int, bool> take = side => {
					if (winner == 0) {
						winner = side;
						(side == 1 ? right : left).Dispose();
					}
					return winner == side;
				};
				left.Disposable = source.Subscribe(
					x => { if (take(1)) observer.OnNext(x); },
					e => { if (take(1)) observer.OnError(e); },
					() => { if (take(1)) observer.OnCompleted(); });
				right.Disposable = second.Subscribe(
					x => { if (take(2)) observer.OnNext(x); },
					e => { if (take(2)) observer.OnError(e); },
					() => { if (take(2)) observer.OnCompleted(); });
				return new CompositeDisposable(left, right);
			});
		}

		public static IConnectableObservable<T> Publish<T>(this IObservable<T> source) {
			return new ConnectableObservable<T>(source, new Subject<T>());
		}

		public static IConnectableObservable<T> PublishLast<T>(this IObservable<T> source) {
			return new ConnectableObservable<T>(source, new AsyncSubject<T>());
		}

		// Connects on the first subscriber and disconnects when the last one leaves.
		public static IObservable<T> RefCount<T>(this IConnectableObservable<T> source) {
			int count = 0;
			IDisposable connection = null;
			return Create<T>(observer => {
				var subscription = source.Subscribe(observer);
				if (++count == 1) {
					connection = source.Connect();
				}
				return Disposable.Create(() => {
					subscription.Dispose();
					if (--count == 0) {
						connection.Dispose();
						connection = null;
					}
				});
			});
		}
	}
}
