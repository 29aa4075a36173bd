// Stand-in for UnityEngine: the host's entry points that set up the engine and run frames.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
	public static class Host
	{
		// Sets the data folder and the roots searched for "Resources" folders, and starts from an empty scene.
		public static void Start(string persistentDataPath, params string[] resourceRoots)
		{
			Reset();
			Directory.CreateDirectory(persistentDataPath);
			Application.persistentDataPath = persistentDataPath;
			Resources.SetRoots(resourceRoots);
		}

		// One frame of 1/30 s.
		public static void Step()
		{
			Engine.Frame();
		}

		public static void Run(float seconds)
		{
			float end = Time.unscaledTime + seconds - Time.FrameSeconds / 2f;
			while (Time.unscaledTime < end) {
				Step();
			}
		}

		// While an HTTP request is pending, waits for it in real time (up to maxSeconds) instead of running frames.
		public static bool RunUntil(Func<bool> condition, float maxSeconds)
		{
			float end = Time.unscaledTime + maxSeconds - Time.FrameSeconds / 2f;
			Stopwatch waited = Stopwatch.StartNew();
			while (!condition()) {
				if (Volatile.Read(ref Engine.PendingHttp) > 0 && waited.Elapsed.TotalSeconds < maxSeconds) {
					Thread.Sleep(1);
					continue;
				}
				if (Time.unscaledTime >= end) {
					return false;
				}
				Step();
			}
			return true;
		}

		public static void Reset()
		{
			Engine.ResetState();
		}

		public static IEnumerable<GameObject> RootObjects {
			get { return new[] { Engine.ActiveScene }.Concat(Engine.Scenes.Where(s => s != Engine.ActiveScene && s != Engine.DontDestroyScene)).SelectMany(s => s.roots).ToArray(); }
		}
	}
}
