/*
 * Wraps Google Play Games sign-in behind Unity's Social API and provides authentication, a hashed
 * player id and achievement reporting. Each public call goes through the platform object created
 * in Awake. Authenticate queues pending callbacks so that one platform result answers all of them.
 * A connect state is kept in prefs: Update checks every 60 frames whether a connected user has
 * lost authentication and, if so, records Disabled. Achievement sends are skipped while Disabled
 * is stored.
 */
using System;
using GooglePlayGames.BasicApi;
using UniRx;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class SocialPlatformService : SingletonMonoBehaviour<SocialPlatformService>
{
	/// <summary>
	/// Stored as an int under PLATFORM_CONNECT_KEY; None (0) is also the value read back when
	/// nothing has been stored yet.
	/// </summary>
	private enum ConnectState
	{
		None,
		Connected,
		Disabled
	}

	private interface ISocialPlatform
	{
		void Authenticate(Action<bool> completion);

		void SignOut();

		string GetPlatformId();
	}

	private class AndroidPlatform : ISocialPlatform
	{
		public AndroidPlatform()
		{

		}
		public void Authenticate(Action<bool> completion)
		{
			// An already signed-in user gets the completion at once, synchronously, without
			// setting up Play Games again.
			if (Social.localUser.authenticated)
			{
				completion(true);
			}
			else
			{
				// Play Games is configured with saved games and activated as the Social platform
				// first, so the following Social.localUser call is handled by Play Games.
				PlayGamesClientConfiguration configuration = new PlayGamesClientConfiguration.Builder().EnableSavedGames().Build();
				GooglePlayGames.PlayGamesPlatform.InitializeInstance(configuration);
				GooglePlayGames.PlayGamesPlatform.Activate();

				 Social.localUser.Authenticate(completion);
			}
		}

		public void SignOut()
		{
			GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
		}

		public string GetPlatformId()
		{
			if (Social.localUser.authenticated)
			{
				// Hands out an MD5 encoding of the user id rather than the raw id; users who are
				// not signed in get BLANK_WORD.
				return Singleton<ConvertUtil>.Instance.EncodeMD5(Social.localUser.id);
			}
			else
			{
				return SocialPlatformService.BLANK_WORD;
			}
		}
	}

	private class DummyPlatform : ISocialPlatform
	{
		public DummyPlatform()
		{

		}
		public void Authenticate(Action<bool> completion)
		{
			completion(true);
		}

		public void SignOut()
		{

		}

		public string GetPlatformId()
		{
			return SocialPlatformService.BLANK_WORD;
		}
	}

	private static readonly string PLATFORM_CONNECT_KEY = "PlatformConnectedKey";

	private static readonly string BLANK_WORD = "-";

	private ISocialPlatform social;

	/// <summary>
	/// Completions waiting for the next authentication result; the field is cleared before they are
	/// invoked.
	/// </summary>
	private Action<bool> onAuthenticate;

	/// <summary>
	/// Set from each authentication result; Update only polls while it is true.
	/// </summary>
	private bool isConnected;

	private void Awake()
	{
		social = new AndroidPlatform();
	}

	void Update()
	{
		if (isConnected == false)
		{
			return;
		}

		// Polls once every 60 frames, for example on frames 60, 120 and 180.
		if (Time.frameCount % 60 != 0)
		{
			return;
		}

		if (IsAuthenticated() == false)
		{
			// Authentication was lost after connecting, so Disabled is saved and polling stops
			// until a later Authenticate succeeds.
			SetDisable(true);
			isConnected = false;
		}
	}

	public void SetDisable(bool isDisable)
	{
		ConnectState state = ConnectState.None;

		if (isDisable)
		{
			state = ConnectState.Disabled;
		}
		else
		{
			state = ConnectState.Connected;
		}

		Singleton<PrefsUtil>.Instance.Set(PLATFORM_CONNECT_KEY, (int)state);
		Singleton<PrefsUtil>.Instance.Save();
	}

	public bool IsDisconnected()
	{
		// Reads 0 (None) when the key is unset, so only an explicit SetDisable(true) makes this
		// report disconnected.
		ConnectState state = (ConnectState)Singleton<PrefsUtil>.Instance.GetInt(PLATFORM_CONNECT_KEY, 0);

		if (state == ConnectState.Disabled)
		{
			return true;
		}

		return false;
	}

	public bool IsAuthenticated()
	{
		return Social.localUser.authenticated;
	}

	public void AuthenticateWithPlatformId(Action<string> completion)
	{
		Authenticate((bool success) =>
		{
			if (success)
			{
				completion(social.GetPlatformId());
			}
			else
			{
				completion(null);
			}
		});
	}

	public void Authenticate(Action<bool> completion)
	{
		// Each call starts its own platform authentication; the first result to arrive invokes
		// every queued completion, and later results find the queue empty.
		onAuthenticate += completion;
		social.Authenticate((bool result) =>
		{
			isConnected = result;
			if (onAuthenticate != null)
			{
				Action<bool> authenticateAction = onAuthenticate;
				onAuthenticate = null;
				authenticateAction(result);
			}
		});
	}

	public void SignOut()
	{
		social.SignOut();
	}

	public string GetPlatformId()
	{
		return social.GetPlatformId();
	}

	public void ShowAchievementsUI(Action<bool> completion)
	{
		Authenticate(delegate(bool _result)
		{
			if (_result == true)
			{
				Social.ShowAchievementsUI();
				completion(true);
			}
			else
			{
				completion(false);
			}
		});
	}

	public IObservable<bool> SendRevealAchievementAsObservable(string achievementID)
	{
		// Progress 0 reveals the achievement, while 100 unlocks it.
		return this.SendAchievementAsObservable(achievementID, 0f);
	}

	public IObservable<bool> SendUnlockAchievementAsObservable(string achievementID)
	{
		return this.SendAchievementAsObservable(achievementID, 100f);
	}

	public IObservable<bool> SendAchievementAsObservable(string achievementID, float value)
	{
		return Observable.Create<bool>(delegate(IObserver<bool> observer)
		{
			SingleAssignmentDisposable subscription = new SingleAssignmentDisposable();

			// An empty id or a stored Disabled state answers false without trying to authenticate.
			if (string.IsNullOrEmpty(achievementID) == true || IsDisconnected())
			{
				observer.OnNext(false);
				observer.OnCompleted();
			}
			else
			{
				Authenticate(delegate(bool _result)
				{
					// Nothing is emitted once the subscriber has disposed the returned
					// subscription.
					if (_result == true && subscription.IsDisposed == false)
					{
						Social.ReportProgress(achievementID, value, delegate(bool _result2)
						{
							if (subscription.IsDisposed == false)
							{
								observer.OnNext(true);
								observer.OnCompleted();
							}
						});
					}
					else if (subscription.IsDisposed == false)
					{
						observer.OnNext(false);
						observer.OnCompleted();
					}
				});
			}
			return subscription;
		});
	}
}
