// Stand-in for UniRx: Disposable, CompositeDisposable, StableCompositeDisposable, SingleAssignmentDisposable, CancellationToken.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UniRx
{
	public interface ICancelable : IDisposable
	{
		bool IsDisposed { get; }
	}

	public static class Disposable
	{
		public static readonly IDisposable Empty = new EmptyDisposable();

		public static IDisposable Create(Action disposeAction) {
			return new ActionDisposable(disposeAction);
		}

		class EmptyDisposable : IDisposable
		{
			public void Dispose() {
			}
		}

		class ActionDisposable : ICancelable
		{
			Action action;

			public ActionDisposable(Action action) {
				this.action = action;
			}

			public bool IsDisposed { get { return action == null; } }

			public void Dispose() {
				var a = action;
				action = null;
				if (a != null) {
					a();
				}
			}
		}
	}

	internal sealed class BooleanDisposable : ICancelable
	{
		public bool IsDisposed { get; private set; }

		public void Dispose() {
			IsDisposed = true;
		}
	}

	public sealed class SingleAssignmentDisposable : ICancelable
	{
		IDisposable current;

		public bool IsDisposed { get; private set; }

		public IDisposable Disposable {
			get { return current; }
			set {
				if (current != null) {
					throw new InvalidOperationException("Disposable is already set");
				}
				current = value;
				if (IsDisposed && value != null) {
					value.Dispose();
				}
			}
		}

		public void Dispose() {
			if (IsDisposed) {
				return;
			}
			IsDisposed = true;
			if (current != null) {
				current.Dispose();
			}
		}
	}

	internal sealed class SerialDisposable : ICancelable
	{
		IDisposable current;

		public bool IsDisposed { get; private set; }

		public IDisposable Disposable {
			get { return current; }
			set {
				var old = current;
				current = value;
				if (old != null) {
					old.Dispose();
				}
				if (IsDisposed && value != null) {
					value.Dispose();
				}
			}
		}

		public void Dispose() {
			if (IsDisposed) {
				return;
			}
			IsDisposed = true;
			if (current != null) {
				current.Dispose();
			}
		}
	}

	public sealed class CompositeDisposable : ICollection<IDisposable>, ICancelable
	{
		readonly List<IDisposable> items = new List<IDisposable>();

		public CompositeDisposable() {
		}

		public CompositeDisposable(params IDisposable[] disposables) {
			items.AddRange(disposables);
		}

		public bool IsDisposed { get; private set; }

		public int Count { get { return items.Count; } }

		public bool IsReadOnly { get { return false; } }

		public void Add(IDisposable item) {
			if (item == null) {
				return;
			}
			if (IsDisposed) {
				item.Dispose();
			} else {
				items.Add(item);
			}
		}

		public bool Remove(IDisposable item) {
			if (!items.Remove(item)) {
				return false;
			}
			item.Dispose();
			return true;
		}

		// Disposes the contents and stays usable.
		public void Clear() {
			var old = items.ToArray();
			items.Clear();
			foreach (var d in old) {
				d.Dispose();
			}
		}

		// Disposes the contents; later additions are disposed at once.
		public void Dispose() {
			if (IsDisposed) {
				return;
			}
			IsDisposed = true;
			Clear();
		}

		public bool Contains(IDisposable item) {
			return items.Contains(item);
		}

		public void CopyTo(IDisposable[] array, int arrayIndex) {
			items.CopyTo(array, arrayIndex);
		}

		public IEnumerator<IDisposable> GetEnumerator() {
			return items.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}
	}

	public static class StableCompositeDisposable
	{
		public static ICancelable Create(IDisposable disposable1, IDisposable disposable2) {
			return new CompositeDisposable(disposable1, disposable2);
		}
	}

	public struct CancellationToken
	{
		readonly ICancelable source;

		public static readonly CancellationToken None = new CancellationToken();

		public CancellationToken(ICancelable source) {
			this.source = source;
		}

		public bool IsCancellationRequested { get { return source != null && source.IsDisposed; } }
	}

	public static partial class DisposableExtensions
	{
		public static T AddTo<T>(this T disposable, ICollection<IDisposable> container) where T : IDisposable {
			container.Add(disposable);
			return disposable;
		}
	}
}
