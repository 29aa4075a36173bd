// Stand-in for UniRx: Subject, AsyncSubject and connectable (published) streams.
using System;
using System.Collections.Generic;

namespace UniRx
{
	internal interface ISubject<T> : IObserver<T>, IObservable<T>
	{
	}

	public interface IConnectableObservable<T> : IObservable<T>
	{
		IDisposable Connect();
	}

	// Keeps the subscribed observers; a subscription removes its observer when disposed.
	public abstract class SubjectBase<T> : ISubject<T>, IDisposable
	{
		protected readonly List<IObserver<T>> observers = new List<IObserver<T>>();
		protected bool isStopped;
		protected Exception error;
		protected bool isDisposed;

		protected IObserver<T>[] Snapshot() {
			return observers.ToArray();
		}

		public abstract void OnNext(T value);
		protected abstract void Replay(IObserver<T> observer);

		public void OnError(Exception error) {
			if (isStopped) {
				return;
			}
			this.error = error;
			Stop();
		}

		public void OnCompleted() {
			if (isStopped) {
				return;
			}
			Stop();
		}

		// Ends the stream: each observer gets what a later subscriber would (the error, or the end).
		void Stop() {
			isStopped = true;
			var list = Snapshot();
			observers.Clear();
			foreach (var o in list) {
				Replay(o);
			}
		}

		public IDisposable Subscribe(IObserver<T> observer) {
			if (isDisposed) {
				throw new ObjectDisposedException(GetType().Name);
			}
			if (isStopped) {
				Replay(observer);
				return Disposable.Empty;
			}
			observers.Add(observer);
			return Disposable.Create(() => observers.Remove(observer));
		}

		public void Dispose() {
			isDisposed = true;
			observers.Clear();
		}
	}

	public class Subject<T> : SubjectBase<T>
	{
		public override void OnNext(T value) {
			if (isStopped) {
				return;
			}
			foreach (var o in Snapshot()) {
				o.OnNext(value);
			}
		}

		protected override void Replay(IObserver<T> observer) {
			if (error != null) {
				observer.OnError(error);
			} else {
				observer.OnCompleted();
			}
		}
	}

	// Gives only the last value, when the source completes (also to later subscribers).
	public class AsyncSubject<T> : SubjectBase<T>
	{
		T lastValue;
		bool hasValue;

		public override void OnNext(T value) {
			if (isStopped) {
				return;
			}
			hasValue = true;
			lastValue = value;
		}

		protected override void Replay(IObserver<T> observer) {
			if (error != null) {
				observer.OnError(error);
				return;
			}
			if (hasValue) {
				observer.OnNext(lastValue);
			}
			observer.OnCompleted();
		}
	}

	// A source shared through one subject, subscribed to the source on Connect.
	internal sealed class ConnectableObservable<T> : IConnectableObservable<T>
	{
		readonly IObservable<T> source;
		readonly ISubject<T> subject;
		IDisposable connection;

		public ConnectableObservable(IObservable<T> source, ISubject<T> subject) {
			this.source = source;
			this.subject = subject;
		}

		public IDisposable Connect() {
			if (connection == null) {
				var inner = new SingleAssignmentDisposable();
				connection = inner;
				inner.Disposable = source.Subscribe(subject);
				return Disposable.Create(() => {
					inner.Dispose();
					if (connection == inner) {
						connection = null;
					}
				});
			}
			return connection;
		}

		public IDisposable Subscribe(IObserver<T> observer) {
			return subject.Subscribe(observer);
		}
	}
}
