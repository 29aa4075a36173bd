// Stand-in for UnityEngine: coroutines and the yield instructions they wait on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal enum Wait { NextFrame, Seconds, EndOfFrame, Routine, Condition }

		internal MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		internal Wait wait;
		internal int frame;
		internal float until;
		internal Coroutine waitFor;
		internal Func<bool> ready;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current {
			get { return null; }
		}

		public bool MoveNext()
		{
			return keepWaiting;
		}

		public void Reset()
		{
		}
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> predicate;

		public WaitUntil(Func<bool> predicate)
		{
			this.predicate = predicate;
		}

		public override bool keepWaiting {
			get { return !predicate(); }
		}
	}

	// Loads here finish at once.
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone {
			get { return true; }
		}
	}

	internal static class Coroutines
	{
		static readonly List<Coroutine> running = new List<Coroutine>();

		internal static void Clear()
		{
			running.Clear();
		}

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) {
				throw new NullReferenceException("routine is null");
			}
			if (owner.destroyed || !owner.gameObject.activeInHierarchy || Engine.IsAsset(owner.gameObject)) {
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { owner = owner };
			co.stack.Push(routine);
			running.Add(co);
			Advance(co);
			return co;
		}

		static void Advance(Coroutine co)
		{
			while (!co.done) {
				if (co.stack.Count == 0) {
					Finish(co);
					return;
				}
				IEnumerator top = co.stack.Peek();
				bool moved;
				try {
					moved = top.MoveNext();
				} catch (Exception e) {
					Debug.LogException(e);
					Kill(co);
					return;
				}
				if (co.done) {
					return;
				}
				if (!moved) {
					co.stack.Pop();
					continue;
				}
				object y = top.Current;
				co.frame = Time.frameCount;
				co.waitFor = null;
				co.ready = null;
				co.wait = Coroutine.Wait.NextFrame;
				if (y is WaitForSeconds) {
					co.wait = Coroutine.Wait.Seconds;
					co.until = Time.time + ((WaitForSeconds)y).seconds;
					return;
				}
				if (y is WaitForEndOfFrame) {
					co.wait = Coroutine.Wait.EndOfFrame;
					return;
				}
				if (y is Coroutine) {
					Coroutine other = (Coroutine)y;
					if (other.done) {
						continue;
					}
					co.wait = Coroutine.Wait.Routine;
					co.waitFor = other;
					return;
				}
				if (y is AsyncOperation) {
					AsyncOperation op = (AsyncOperation)y;
					if (op.isDone) {
						continue;
					}
					co.wait = Coroutine.Wait.Condition;
					co.ready = () => op.isDone;
					return;
				}
				if (y is IEnumerator) {
					co.stack.Push((IEnumerator)y);
					continue;
				}
				return;
			}
		}

		static void Finish(Coroutine co)
		{
			Kill(co);
			foreach (Coroutine waiter in running.Where(w => w.waitFor == co).ToArray()) {
				waiter.waitFor = null;
				if (!waiter.done && Alive(waiter)) {
					Advance(waiter);
				}
			}
		}

		static void Kill(Coroutine co)
		{
			co.done = true;
			running.Remove(co);
		}

		static bool Alive(Coroutine co)
		{
			return !co.owner.destroyed && co.owner.gameObject.activeInHierarchy;
		}

		internal static void Tick(bool endOfFrame)
		{
			int frame = Time.frameCount;
			foreach (Coroutine co in running.ToArray()) {
				if (co.done) {
					continue;
				}
				if (!Alive(co)) {
					Kill(co);
					continue;
				}
				bool ready;
				if (endOfFrame) {
					ready = co.wait == Coroutine.Wait.EndOfFrame;
				} else {
					switch (co.wait) {
					case Coroutine.Wait.NextFrame:
						ready = co.frame < frame;
						break;
					case Coroutine.Wait.Seconds:
						ready = co.frame < frame && Time.time >= co.until;
						break;
					case Coroutine.Wait.Routine:
						ready = co.waitFor == null || co.waitFor.done;
						break;
					case Coroutine.Wait.Condition:
						ready = co.frame < frame && co.ready();
						break;
					default:
						ready = false;
						break;
					}
				}
				if (ready) {
					Advance(co);
				}
			}
		}

		internal static void Stop(MonoBehaviour owner, Coroutine co)
		{
			if (co != null && co.owner == owner) {
				Kill(co);
			}
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			running.RemoveAll(c => {
				if (c.owner != owner) {
					return false;
				}
				c.done = true;
				return true;
			});
		}
	}
}
