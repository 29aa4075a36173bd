// Stand-in for UnityEngine: Debug logging to standard output.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static bool isDebugBuild {
			get { return true; }
		}

		public static void Log(object message)
		{
			Console.WriteLine(message);
		}

		public static void Log(object message, Object context)
		{
			Console.WriteLine(message);
		}

		public static void LogError(object message)
		{
			Console.WriteLine("[Error] " + message);
		}

		public static void LogError(object message, Object context)
		{
			LogError(message);
		}

		public static void LogException(Exception exception)
		{
			Console.WriteLine("[Exception] " + exception);
		}

		public static void Assert(bool condition)
		{
			if (!condition) {
				LogError("Assertion failed");
			}
		}

		public static void Assert(bool condition, object message)
		{
			if (!condition) {
				LogError("Assertion failed: " + message);
			}
		}
	}
}
