// Stand-in for the Promises library: Deferred, Deferred<T>, Deferred<T, TFail> (Resolve/Reject/Promise, When).
using System.Collections.Generic;

namespace Promises
{
	public class Deferred : Promise
	{
		public Promise Resolve() {
			Settle(true, null);
			return this;
		}

		public Promise Reject() {
			Settle(false, null);
			return this;
		}

		public Promise Reject(object reason) {
			Settle(false, reason);
			return this;
		}

		public Promise Promise() {
			return this;
		}

		// Resolves once every promise is resolved; rejects as soon as one is rejected.
		public static Promise When(IEnumerable<Promise> promises) {
			var result = new Deferred();
			var list = new List<Promise>(promises);
			int left = list.Count;
			if (left == 0) {
				return result.Resolve();
			}
			foreach (var promise in list) {
				promise.Settled(() => {
					if (promise.IsRejected) {
						result.Settle(false, promise.FailValue);
					} else if (--left == 0) {
						result.Settle(true, null);
					}
				});
			}
			return result;
		}

		public static Promise When(params Promise[] promises) {
			return When((IEnumerable<Promise>)promises);
		}
	}

	public class Deferred<T> : Promise<T>
	{
		public Promise<T> Resolve(T value) {
			Settle(true, value);
			return this;
		}

		public Promise<T> Reject() {
			Settle(false, null);
			return this;
		}

		public Promise<T> Reject(T reason) {
			Settle(false, reason);
			return this;
		}

		public Promise<T> Promise() {
			return this;
		}
	}

	public class Deferred<T, TFail> : Promise<T, TFail>
	{
		public Promise<T, TFail> Resolve(T value) {
			Settle(true, value);
			return this;
		}

		public Promise<T, TFail> Reject() {
			Settle(false, null);
			return this;
		}

		public Promise<T, TFail> Reject(TFail reason) {
			Settle(false, reason);
			return this;
		}

		public Promise<T, TFail> Promise() {
			return this;
		}
	}
}
