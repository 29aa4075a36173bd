// Stand-in for UniRx: ObservableYieldInstruction, a stream waited on by a coroutine (ToYieldInstruction).
using System;
using System.Collections;
using System.Runtime.ExceptionServices;

namespace UniRx
{
	// Subscribes at once; a coroutine that yields it waits until the stream ends.
	public class ObservableYieldInstruction<T> : IEnumerator, IDisposable
	{
		readonly IDisposable subscription;
		readonly bool reThrowOnError;
		readonly CancellationToken cancel;
		T result;
		bool hasResult;
		bool completed;
		Exception error;

		public ObservableYieldInstruction(IObservable<T> source, bool reThrowOnError, CancellationToken cancel) {
			this.reThrowOnError = reThrowOnError;
			this.cancel = cancel;
			subscription = source.Subscribe(x => {
				hasResult = true;
				result = x;
			}, e => {
				error = e;
			}, () => {
				completed = true;
			});
		}

		public bool HasError { get { return error != null; } }
		public bool HasResult { get { return hasResult; } }
		public bool IsCanceled { get { return cancel.IsCancellationRequested && !completed && error == null; } }
		public bool IsDone { get { return completed || error != null || IsCanceled; } }
		public T Result { get { return result; } }
		public Exception Error { get { return error; } }

		object IEnumerator.Current { get { return null; } }

		public bool MoveNext() {
			if (IsCanceled) {
				subscription.Dispose();
				return false;
			}
			if (error != null) {
				if (reThrowOnError) {
					ExceptionDispatchInfo.Capture(error).Throw();
				}
				return false;
			}
			return !completed;
		}

		public void Reset() {
			throw new NotSupportedException();
		}

		public void Dispose() {
			subscription.Dispose();
		}
	}

	public static partial class Observable
	{
		public static ObservableYieldInstruction<T> ToYieldInstruction<T>(this IObservable<T> source) {
			return new ObservableYieldInstruction<T>(source, true, CancellationToken.None);
		}

		public static ObservableYieldInstruction<T> ToYieldInstruction<T>(this IObservable<T> source, bool throwOnError) {
			return new ObservableYieldInstruction<T>(source, throwOnError, CancellationToken.None);
		}

		public static ObservableYieldInstruction<T> ToYieldInstruction<T>(this IObservable<T> source, CancellationToken cancel) {
			return new ObservableYieldInstruction<T>(source, true, cancel);
		}
	}
}
