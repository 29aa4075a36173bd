// Stand-in for UniRx: operators run on the engine's frame loop (Timer, Interval, EveryUpdate, FromCoroutine, Throttle ...).
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx.Triggers;
using UnityEngine;

namespace UniRx
{
	public static partial class Observable
	{
		static float Seconds(TimeSpan span) {
			return (float)span.TotalSeconds;
		}

		// One 0 once dueTime (scaled game time) has passed.
		public static IObservable<long> Timer(TimeSpan dueTime) {
			return Create<long>(observer => {
				float at = Time.time + Seconds(dueTime);
				IDisposable tick = null;
				tick = MainThreadDispatcher.EveryFrame(() => {
					if (Time.time >= at) {
						tick.Dispose();
						observer.OnNext(0);
						observer.OnCompleted();
					}
				});
				return tick;
			});
		}

		// 0, 1, 2 ... each time period (scaled game time) has passed.
		public static IObservable<long> Interval(TimeSpan period) {
			return Create<long>(observer => {
				float at = Time.time + Seconds(period);
				long count = 0;
				return MainThreadDispatcher.EveryFrame(() => {
					if (Time.time >= at) {
						at = Time.time + Seconds(period);
						observer.OnNext(count++);
					}
				});
			});
		}

		// One 0 after the given number of frames.
		public static IObservable<long> TimerFrame(int dueTimeFrameCount, FrameCountType frameCountType = FrameCountType.Update) {
			return Create<long>(observer => {
				int at = Time.frameCount + Math.Max(dueTimeFrameCount, 1);
				IDisposable tick = null;
				tick = MainThreadDispatcher.EveryFrame(() => {
					if (Time.frameCount >= at) {
						tick.Dispose();
						observer.OnNext(0);
						observer.OnCompleted();
					}
				});
				return tick;
			});
		}

		// 0, 1, 2 ... every given number of frames.
		public static IObservable<long> IntervalFrame(int intervalFrameCount, FrameCountType frameCountType = FrameCountType.Update) {
			return Create<long>(observer => {
				int step = Math.Max(intervalFrameCount, 1);
				int at = Time.frameCount + step;
				long count = 0;
				return MainThreadDispatcher.EveryFrame(() => {
					if (Time.frameCount >= at) {
						at = Time.frameCount + step;
						observer.OnNext(count++);
					}
				});
			});
		}

		public static IObservable<Unit> NextFrame(FrameCountType frameCountType = FrameCountType.Update) {
			return TimerFrame(1, frameCountType).AsUnitObservable();
		}

		// 0, 1, 2 ... once per frame, from the next frame on.
		public static IObservable<long> EveryUpdate() {
			return Create<long>(observer => {
				int from = Time.frameCount;
				long count = 0;
				return MainThreadDispatcher.EveryFrame(() => {
					if (Time.frameCount > from) {
						observer.OnNext(count++);
					}
				});
			});
		}

		// Runs the coroutine on the dispatcher; gives one Unit when it ends (or at each yield too if publishEveryYield).
		public static IObservable<Unit> FromCoroutine(Func<IEnumerator> coroutine, bool publishEveryYield = false) {
			return Create<Unit>(observer => {
				var cancel = new BooleanDisposable();
				MainThreadDispatcher.Run(Wrap(coroutine(), observer, cancel, publishEveryYield));
				return cancel;
			});
		}

		static IEnumerator Wrap(IEnumerator routine, IObserver<Unit> observer, BooleanDisposable cancel, bool publishEveryYield) {
			while (!cancel.IsDisposed) {
				bool more;
				try {
					more = routine.MoveNext();
				} catch (Exception e) {
					observer.OnError(e);
					yield break;
				}
				if (!more) {
					observer.OnNext(Unit.Default);
					observer.OnCompleted();
					yield break;
				}
				if (publishEveryYield) {
					observer.OnNext(Unit.Default);
				}
				yield return routine.Current;
			}
		}

		public static IObservable<Unit> SelectMany<T>(this IObservable<T> source, Func<T, IEnumerator> coroutine) {
			return source.SelectMany(x => FromCoroutine(() => coroutine(x)));
		}

		// Starts waiting for the stream in a coroutine of the dispatcher; throws there on error.
		public static Coroutine StartAsCoroutine<T>(this IObservable<T> source) {
			return MainThreadDispatcher.Run(source.ToYieldInstruction());
		}

		// The operation itself once it is done.
		public static IObservable<T> AsAsyncOperationObservable<T>(this T asyncOperation) where T : AsyncOperation {
			return Create<T>(observer => {
				if (asyncOperation.isDone) {
					observer.OnNext(asyncOperation);
					observer.OnCompleted();
					return Disposable.Empty;
				}
				IDisposable tick = null;
				tick = MainThreadDispatcher.EveryFrame(() => {
					if (asyncOperation.isDone) {
						tick.Dispose();
						observer.OnNext(asyncOperation);
						observer.OnCompleted();
					}
				});
				return tick;
			});
		}

		// Each notification is passed on the given number of frames later.
		public static IObservable<T> DelayFrame<T>(this IObservable<T> source, int frameCount, FrameCountType frameCountType = FrameCountType.Update) {
			return Create<T>(observer => {
				var queue = new Queue<KeyValuePair<int, Action>>();
				var tick = MainThreadDispatcher.EveryFrame(() => {
					while (queue.Count > 0 && Time.frameCount >= queue.Peek().Key) {
						queue.Dequeue().Value();
					}
				});
				Func<int> due = () => Time.frameCount + Math.Max(frameCount, 1);
				var subscription = source.Subscribe(
					x => queue.Enqueue(new KeyValuePair<int, Action>(due(), () => observer.OnNext(x))),
					e => { queue.Clear(); tick.Dispose(); observer.OnError(e); },
					() => queue.Enqueue(new KeyValuePair<int, Action>(due(), () => { tick.Dispose(); observer.OnCompleted(); })));
				return new CompositeDisposable(subscription, tick);
			});
		}

		// Each notification is passed on dueTime (scaled game time) later.
		public static IObservable<T> Delay<T>(this IObservable<T> source, TimeSpan dueTime) {
			return Create<T>(observer => {
				var queue = new Queue<KeyValuePair<float, Action>>();
				var tick = MainThreadDispatcher.EveryFrame(() => {
					while (queue.Count > 0 && Time.time >= queue.Peek().Key) {
						queue.Dequeue().Value();
					}
				});
				Func<float> due = () => Time.time + Seconds(dueTime);
				var subscription = source.Subscribe(
					x => queue.Enqueue(new KeyValuePair<float, Action>(due(), () => observer.OnNext(x))),
					e => { queue.Clear(); tick.Dispose(); observer.OnError(e); },
					() => queue.Enqueue(new KeyValuePair<float, Action>(due(), () => { tick.Dispose(); observer.OnCompleted(); })));
				return new CompositeDisposable(subscription, tick);
			});
		}

		// Passes a value on, then drops the values that come within dueTime after it.
		public static IObservable<T> ThrottleFirst<T>(this IObservable<T> source, TimeSpan dueTime) {
			return Create<T>(observer => {
				bool open = true;
				float openAt = 0;
				return source.Subscribe(x => {
					if (!open && Time.time < openAt) {
						return;
					}
					open = false;
					openAt = Time.time + Seconds(dueTime);
					observer.OnNext(x);
				}, observer.OnError, observer.OnCompleted);
			});
		}

		// Passes a value on, then drops the values that come within the given number of frames after it.
		public static IObservable<T> ThrottleFirstFrame<T>(this IObservable<T> source, int frameCount, FrameCountType frameCountType = FrameCountType.Update) {
			return Create<T>(observer => {
				bool open = true;
				int openAt = 0;
				return source.Subscribe(x => {
					if (!open && Time.frameCount < openAt) {
						return;
					}
					open = false;
					openAt = Time.frameCount + frameCount;
					observer.OnNext(x);
				}, observer.OnError, observer.OnCompleted);
			});
		}

		// Passes the latest value on once no new value has come for dueTime.
		public static IObservable<T> Throttle<T>(this IObservable<T> source, TimeSpan dueTime) {
			return Create<T>(observer => {
				bool pending = false;
				T latest = default(T);
				float at = 0;
				var tick = MainThreadDispatcher.EveryFrame(() => {
					if (pending && Time.time >= at) {
						pending = false;
						observer.OnNext(latest);
					}
				});
				var subscription = source.Subscribe(x => {
					pending = true;
					latest = x;
					at = Time.time + Seconds(dueTime);
				}, e => {
					tick.Dispose();
					observer.OnError(e);
				}, () => {
					tick.Dispose();
					if (pending) {
						pending = false;
						observer.OnNext(latest);
					}
					observer.OnCompleted();
				});
				return new CompositeDisposable(subscription, tick);
			});
		}

		// Fails with a TimeoutException when dueTime passes without a notification.
		public static IObservable<T> Timeout<T>(this IObservable<T> source, TimeSpan dueTime) {
			return Create<T>(observer => {
				float at = Time.time + Seconds(dueTime);
				var subscription = new SingleAssignmentDisposable();
				IDisposable tick = null;
				tick = MainThreadDispatcher.EveryFrame(() => {
					if (Time.time >= at) {
						tick.Dispose();
						subscription.Dispose();
						observer.OnError(new TimeoutException());
					}
				});
				subscription.Disposable = source.Subscribe(x => {
					at = Time.time + Seconds(dueTime);
					observer.OnNext(x);
				}, e => {
					tick.Dispose();
					observer.OnError(e);
				}, () => {
					tick.Dispose();
					observer.OnCompleted();
				});
				return new CompositeDisposable(subscription, tick);
			});
		}

		// Completes when the target is disabled.
		public static IObservable<T> TakeUntilDisable<T>(this IObservable<T> source, GameObject target) {
			return Create<T>(observer => {
				var group = new CompositeDisposable();
				group.Add(target.OnDisableAsObservable().Subscribe(_ => {
					group.Dispose();
					observer.OnCompleted();
				}));
				group.Add(source.Subscribe(observer));
				return group;
			});
		}
	}

	public static partial class DisposableExtensions
	{
		// Disposed when the GameObject is destroyed (at once if it is gone already).
		public static T AddTo<T>(this T disposable, GameObject gameObject) where T : IDisposable {
			if (gameObject == null) {
				disposable.Dispose();
				return disposable;
			}
			var trigger = gameObject.GetComponent<ObservableDestroyTrigger>();
			if (trigger == null) {
				trigger = gameObject.AddComponent<ObservableDestroyTrigger>();
			}
			trigger.AddDisposableOnDestroy(disposable);
			return disposable;
		}

		public static T AddTo<T>(this T disposable, Component gameObjectComponent) where T : IDisposable {
			if (gameObjectComponent == null) {
				disposable.Dispose();
				return disposable;
			}
			return disposable.AddTo(gameObjectComponent.gameObject);
		}

		public static T AddTo<T>(this T disposable, ICollection<IDisposable> container, GameObject gameObject) where T : IDisposable {
			return disposable.AddTo(container).AddTo(gameObject);
		}
	}
}
