// Stand-in for UnityEngine: Time, advanced one frame at a time by the host.
namespace UnityEngine
{
	public static class Time
	{
		internal const float FrameSeconds = 1f / 30f;

		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; private set; }

		public static float realtimeSinceStartup {
			get { return unscaledTime; }
		}

		internal static void Advance()
		{
			frameCount++;
			unscaledDeltaTime = FrameSeconds;
			unscaledTime += FrameSeconds;
			deltaTime = FrameSeconds * timeScale;
			time += deltaTime;
		}

		internal static void Reset()
		{
			time = 0f;
			deltaTime = 0f;
			unscaledTime = 0f;
			unscaledDeltaTime = 0f;
			timeScale = 1f;
			frameCount = 0;
		}
	}
}
