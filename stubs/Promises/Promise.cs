// Stand-in for the Promises library: Promise, Promise<T>, Promise<T, TFail> (Done/Fail/Always/Then).
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Promises
{
	public class Promise
	{
		const int Pending = 0;
		const int Resolved = 1;
		const int Rejected = 2;

		int state;
		object value;
		object failValue;
		List<Action> waiting = new List<Action>();

		internal bool IsPending { get { return state == Pending; } }
		internal bool IsResolved { get { return state == Resolved; } }
		internal bool IsRejected { get { return state == Rejected; } }

		internal object Value { get { return value; } }
		internal object FailValue { get { return failValue; } }

		internal static T As<T>(object o) {
			return o is T t ? t : default(T);
		}

		internal bool Settle(bool resolved, object result) {
			if (state != Pending) {
				return false;
			}
			state = resolved ? Resolved : Rejected;
			if (resolved) {
				value = result;
			} else {
				failValue = result;
			}
			var callbacks = waiting;
			waiting = null;
			foreach (var callback in callbacks) {
				callback();
			}
			return true;
		}

		internal void Settled(Action callback) {
			if (state == Pending) {
				waiting.Add(callback);
			} else {
				callback();
			}
		}

		internal void OnResolved(Action callback) {
			Settled(() => { if (state == Resolved) callback(); });
		}

		internal void OnRejected(Action callback) {
			Settled(() => { if (state == Rejected) callback(); });
		}

		// Passes this promise's outcome on to another one.
		internal void Forward(Promise target) {
			Settled(() => target.Settle(state == Resolved, state == Resolved ? value : failValue));
		}

		public Promise Done(Action callback) {
			OnResolved(callback);
			return this;
		}

		public Promise Fail(Action callback) {
			OnRejected(callback);
			return this;
		}

		public Promise Always(Action callback) {
			Settled(callback);
			return this;
		}

		public Promise Then(Func<Promise> next) {
			var result = new Deferred();
			ChainOnResolve(result, () => next());
			return result;
		}

		public Promise<U> Then<U>(Func<Promise<U>> next) {
			var result = new Deferred<U>();
			ChainOnResolve(result, () => next());
			return result;
		}

		public Promise ThenAlways(Func<Promise> next) {
			var result = new Deferred();
			Settled(() => Chain(next(), result));
			return result;
		}

		internal void ChainOnResolve(Promise result, Func<Promise> next) {
			Settled(() => {
				if (state == Resolved) {
					Chain(next(), result);
				} else {
					result.Settle(false, failValue);
				}
			});
		}

		static void Chain(Promise next, Promise result) {
			if (next == null) {
				result.Settle(true, null);
			} else {
				next.Forward(result);
			}
		}
	}

	public class Promise<T> : Promise
	{
		[OverloadResolutionPriority(1)]
		public Promise<T> Done(Action<T> callback) {
			OnResolved(() => callback(As<T>(Value)));
			return this;
		}

		public new Promise<T> Done(Action callback) {
			OnResolved(callback);
			return this;
		}

		[OverloadResolutionPriority(1)]
		public Promise<T> Fail(Action<T> callback) {
			OnRejected(() => callback(As<T>(FailValue)));
			return this;
		}

		public new Promise<T> Fail(Action callback) {
			OnRejected(callback);
			return this;
		}

		public new Promise<T> Always(Action callback) {
			Settled(callback);
			return this;
		}

		public Promise Then(Func<T, Promise> next) {
			var result = new Deferred();
			ChainOnResolve(result, () => next(As<T>(Value)));
			return result;
		}

		public Promise<U> Then<U>(Func<T, Promise<U>> next) {
			var result = new Deferred<U>();
			ChainOnResolve(result, () => next(As<T>(Value)));
			return result;
		}
	}

	public class Promise<T, TFail> : Promise<T>
	{
		[OverloadResolutionPriority(1)]
		public new Promise<T, TFail> Done(Action<T> callback) {
			OnResolved(() => callback(As<T>(Value)));
			return this;
		}

		public new Promise<T, TFail> Done(Action callback) {
			OnResolved(callback);
			return this;
		}

		[OverloadResolutionPriority(1)]
		public Promise<T, TFail> Fail(Action<TFail> callback) {
			OnRejected(() => callback(As<TFail>(FailValue)));
			return this;
		}

		public new Promise<T, TFail> Fail(Action callback) {
			OnRejected(callback);
			return this;
		}

		public new Promise<T, TFail> Always(Action callback) {
			Settled(callback);
			return this;
		}
	}
}
