using System.Linq;
using UniRx;

/// <summary>
/// プレイの進み具合に応じてプラットフォームの実績を解除する.
/// </summary>
public static class AchievementHelper
{
	// プラットフォームの実績ID.
	public static readonly string TUTORIAL_ACHIEVEMENT_ID = "achievement_tutorial_finished";
	public static readonly string CHAPTER_CLEAR_ACHIEVEMENT_ID_FORMAT = "achievement_chapter{0}_clear";

	/// <summary>
	/// チュートリアル完了の実績.
	/// </summary>
	public static void UnlockTutorialAchievement()
	{
		Unlock(TUTORIAL_ACHIEVEMENT_ID);
	}

	/// <summary>
	/// ログイン時、ユーザーの状態から達成済みの実績をまとめて送る（送り済みでも解除は変わらない）.
	/// </summary>
	public static void UnlockAchievements(UserService userService)
	{
		if (userService.Player != null && userService.Player.TutorialStep == TutorialStep.Finished)
		{
			UnlockTutorialAchievement();
		}

		var clearedChapters = userService.ChapterMap.Values
			.Where(chapter => chapter.IsMainStory && chapter.IsClear)
			.OrderBy(chapter => chapter.Id);
		foreach (var chapter in clearedChapters)
		{
			Unlock(string.Format(CHAPTER_CLEAR_ACHIEVEMENT_ID_FORMAT, chapter.Id));
		}
	}

	static void Unlock(string achievementId)
	{
		SingletonMonoBehaviour<SocialPlatformService>.Instance
			.SendUnlockAchievementAsObservable(achievementId)
			.Subscribe();
	}
}
