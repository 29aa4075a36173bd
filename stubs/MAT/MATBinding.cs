// Stand-in for the MAT (Mobile App Tracking / TUNE) SDK: MATBinding measures nothing remotely; in debug mode it logs what would be measured.
using UnityEngine;

namespace MATSDK
{
	public static class MATBinding
	{
		static string advertiserId;
		static string userId;
		static string googleUserId;
		static bool debugMode;

		public static void Init(string advertiserId, string conversionKey)
		{
			MATBinding.advertiserId = advertiserId;
		}

		public static void CheckForDeferredDeeplink()
		{
		}

		public static void AutomateIapEventMeasurement(bool automate)
		{
		}

		public static void SetDelegate(bool enable)
		{
		}

		public static void SetDebugMode(bool enable)
		{
			debugMode = enable;
		}

		public static void SetAllowDuplicates(bool allow)
		{
		}

		public static void SetUserId(string id)
		{
			userId = id;
		}

		public static void SetGoogleUserId(string id)
		{
			googleUserId = id;
		}

		public static void MeasureSession()
		{
			Trace("session");
		}

		public static void MeasureEvent(MATEvent matEvent)
		{
			Trace("event " + matEvent.name);
		}

		static void Trace(string what)
		{
			if (debugMode) {
				Debug.Log("MAT (not sent): " + what + " advertiser=" + advertiserId + " user=" + userId + " google=" + googleUserId);
			}
		}
	}
}
