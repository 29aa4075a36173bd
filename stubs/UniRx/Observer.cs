// Stand-in for UniRx: observers built from callbacks, and the Subscribe overloads.
using System;
using System.Runtime.ExceptionServices;

namespace UniRx
{
	// Calls the given callbacks; stops after the first OnError or OnCompleted.
	internal sealed class AnonymousObserver<T> : IObserver<T>
	{
		readonly Action<T> onNext;
		readonly Action<Exception> onError;
		readonly Action onCompleted;
		bool stopped;

		public AnonymousObserver(Action<T> onNext, Action<Exception> onError, Action onCompleted) {
			this.onNext = onNext;
			this.onError = onError;
			this.onCompleted = onCompleted;
		}

		public void OnNext(T value) {
			if (!stopped && onNext != null) {
				onNext(value);
			}
		}

		public void OnError(Exception error) {
			if (stopped) {
				return;
			}
			stopped = true;
			if (onError != null) {
				onError(error);
			} else {
				ExceptionDispatchInfo.Capture(error).Throw();
			}
		}

		public void OnCompleted() {
			if (stopped) {
				return;
			}
			stopped = true;
			if (onCompleted != null) {
				onCompleted();
			}
		}
	}

	public static class ObservableExtensions
	{
		public static IDisposable Subscribe<T>(this IObservable<T> source) {
			return source.Subscribe(new AnonymousObserver<T>(null, null, null));
		}

		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext) {
			return source.Subscribe(new AnonymousObserver<T>(onNext, null, null));
		}

		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError) {
			return source.Subscribe(new AnonymousObserver<T>(onNext, onError, null));
		}

		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action onCompleted) {
			return source.Subscribe(new AnonymousObserver<T>(onNext, null, onCompleted));
		}

		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError, Action onCompleted) {
			return source.Subscribe(new AnonymousObserver<T>(onNext, onError, onCompleted));
		}
	}
}
