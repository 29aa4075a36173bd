// Stand-in for the bridge between UniRx streams and the Promises library (ToObservable, ToCoroutine, ToPromise).
using System;
using System.Collections;
using Promises;

namespace UniRx
{
	public class PromiseRejectedException : Exception
	{
		public PromiseRejectedException() : base("promise rejected") {
		}
	}

	public static class PromiseExtensions
	{
		// One Unit when the promise is resolved; an error when it is rejected.
		public static IObservable<Unit> ToObservable(this Promise promise) {
			return Observable.Create<Unit>(observer => {
				bool disposed = false;
				promise.Done(() => {
					if (!disposed) {
						observer.OnNext(Unit.Default);
						observer.OnCompleted();
					}
				}).Fail(() => {
					if (!disposed) {
						observer.OnError(new PromiseRejectedException());
					}
				});
				return Disposable.Create(() => disposed = true);
			});
		}

		// A coroutine step that waits until the promise is settled.
		public static IEnumerator ToCoroutine(this Promise promise) {
			while (promise.IsPending) {
				yield return null;
			}
		}

		// Resolved when the stream completes, rejected when it errors.
		public static Promise ToPromise<T>(this IObservable<T> source) {
			var deferred = new Deferred();
			source.Subscribe(_ => { }, e => deferred.Reject(e), () => deferred.Resolve());
			return deferred;
		}
	}
}
