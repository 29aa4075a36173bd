// Stand-in for UnityEngine: Social and UnityEngine.SocialPlatforms. No game service account is signed in.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		bool authenticated { get; }
		string id { get; }
		void Authenticate(Action<bool> callback);
	}

	class LocalUser : ILocalUser
	{
		public bool authenticated { get { return false; } }
		public string id { get { return ""; } }

		public void Authenticate(Action<bool> callback)
		{
			if (callback != null) {
				callback(false);
			}
		}
	}
}

namespace UnityEngine
{
	public static class Social
	{
		static readonly ILocalUser user = new LocalUser();

		public static ILocalUser localUser { get { return user; } }

		public static void ShowAchievementsUI()
		{
		}

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			if (callback != null) {
				callback(false);
			}
		}
	}
}
