// Stand-in for UnityEngine: Application (data folder, quit and URL requests kept for the host).
namespace UnityEngine
{
	public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);

	public static class Application
	{
		public static string persistentDataPath { get; internal set; } = "";

		public static bool isPlaying {
			get { return true; }
		}

		public static int targetFrameRate { get; set; } = -1;

		// Set by Quit; the host reads it (the process does not exit).
		public static bool QuitRequested { get; private set; }

		// The last address given to OpenURL.
		public static string LastOpenedURL { get; private set; }

		public static void Quit()
		{
			PlayerPrefs.Save();
			QuitRequested = true;
		}

		public static void OpenURL(string url)
		{
			LastOpenedURL = url;
		}

		// A plain device gives no advertising identifier: the request is not started.
		public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback delegateMethod)
		{
			return false;
		}

		internal static void ResetState()
		{
			QuitRequested = false;
			LastOpenedURL = null;
			targetFrameRate = -1;
		}
	}
}
