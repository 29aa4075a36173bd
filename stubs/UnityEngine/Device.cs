// Stand-in for UnityEngine: Screen, SystemInfo and Handheld of a plain, untampered phone.
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public enum ScreenOrientation
	{
		Unknown = 0,
		Portrait = 1,
		PortraitUpsideDown = 2,
		LandscapeLeft = 3,
		Landscape = 3,
		LandscapeRight = 4,
		AutoRotation = 5
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		static int screenWidth = 640;
		static int screenHeight = 1136;
		static ScreenOrientation screenOrientation = ScreenOrientation.Portrait;

		public static int width { get { return screenWidth; } }
		public static int height { get { return screenHeight; } }
		public static float dpi { get { return 326f; } }
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

		// Turning the phone swaps the long and short sides.
		public static ScreenOrientation orientation {
			get { return screenOrientation; }
			set {
				screenOrientation = value;
				int longSide = Math.Max(screenWidth, screenHeight);
				int shortSide = Math.Min(screenWidth, screenHeight);
				if (value == ScreenOrientation.LandscapeLeft || value == ScreenOrientation.LandscapeRight) {
					screenWidth = longSide;
					screenHeight = shortSide;
				}
				else if (value == ScreenOrientation.Portrait || value == ScreenOrientation.PortraitUpsideDown) {
					screenWidth = shortSide;
					screenHeight = longSide;
				}
			}
		}

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			screenWidth = width;
			screenHeight = height;
		}

		public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
		{
			SetResolution(width, height, fullscreen);
		}
	}

	public static class SystemInfo
	{
		static string uniqueIdentifier;

		public static string deviceModel { get { return "Google Pixel 3"; } }
		public static string processorType { get { return "ARMv7 VFPv3 NEON"; } }

		// No graphics device: nothing is rendered.
		public static string graphicsDeviceName { get { return "Null Device"; } }
		public static string graphicsDeviceVendor { get { return "Unity Technologies"; } }

		// Fixed for this machine and user.
		public static string deviceUniqueIdentifier {
			get {
				if (uniqueIdentifier == null) {
					byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
					StringBuilder sb = new StringBuilder();
					foreach (byte b in hash) {
						sb.Append(b.ToString("x2"));
					}
					uniqueIdentifier = sb.ToString();
				}
				return uniqueIdentifier;
			}
		}
	}

	public enum FullScreenMovieControlMode
	{
		Full = 0,
		Minimal = 1,
		CancelOnInput = 2,
		Hidden = 3
	}

	public enum FullScreenMovieScalingMode
	{
		None = 0,
		AspectFit = 1,
		AspectFill = 2,
		Fill = 3
	}

	public static class Handheld
	{
		// There is no video output: the movie is over as soon as it starts.
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
		{
			return System.IO.File.Exists(path);
		}
	}
}
