using System.Collections.Generic;
using UniRx;

/// <summary>
/// プラットフォーム (Google Play ゲーム / Game Center) の実績を解除する
/// </summary>
public static class AchievementHelper
{
	/// <summary>
	/// チュートリアルを終えた
	/// </summary>
	public static readonly string TUTORIAL_ACHIEVEMENT_ID = "achievement_tutorial";

	/// <summary>
	/// ランク到達 (ランク → 実績ID)
	/// </summary>
	public static readonly Dictionary<int, string> RANK_ACHIEVEMENT_IDS = new Dictionary<int, string>
	{
		{ 10, "achievement_rank_10" },
		{ 30, "achievement_rank_30" },
		{ 50, "achievement_rank_50" },
		{ 100, "achievement_rank_100" },
	};

	public static void UnlockTutorialAchievement()
	{
		Unlock(TUTORIAL_ACHIEVEMENT_ID);
	}

	/// <summary>
	/// ログインしたプレイヤーが達成している実績を解除する
	/// </summary>
	public static void UnlockAchievements(UserService userService)
	{
		var player = userService.Player;
		if (player == null)
		{
			return;
		}

		if (!player.IsTutorial)
		{
			Unlock(TUTORIAL_ACHIEVEMENT_ID);
		}

		foreach (var pair in RANK_ACHIEVEMENT_IDS)
		{
			if (player.Rank >= pair.Key)
			{
				Unlock(pair.Value);
			}
		}
	}

	private static void Unlock(string achievementId)
	{
		SingletonMonoBehaviour<SocialPlatformService>.Instance
			.SendUnlockAchievementAsObservable(achievementId)
			.Subscribe(_ => { });
	}
}
