/*
 * Persists the tutorial step in local prefs and manages a single on-screen tap guide. ShowTapGuide
 * destroys any previous guide before loading a new arrow under CommonUI, and HideTapGuide removes
 * it.
 */
using System;

using UniRx;
using UnityEngine;

/// <summary>
/// チュートリアルに関数する便利機能
/// </summary>
public static class TutorialUtility
{
	// 保存key
	const string TUTORIAL_STEP_KEY = "tutorialStepKey";

	// チュートリアルガイド
	static TutorialGuide currentGuide;

	/// <summary>
	/// ステップ取得
	/// </summary>
	public static TutorialStep GetTutorialStep()
	{
		// A missing key reads as 0 and is cast to TutorialStep.
		return (TutorialStep)Singleton<PrefsUtil>.Instance.GetInt(TUTORIAL_STEP_KEY, 0);
	}

	/// <summary>
	/// 保存
	/// </summary>
	public static TutorialStep SaveTutorialStep(TutorialStep step)
	{
		Singleton<PrefsUtil>.Instance.Set(TUTORIAL_STEP_KEY, (int)step);
		// Save is called right after Set, so the step is written at once.
		Singleton<PrefsUtil>.Instance.Save();
		return step;
	}

	/// <summary>
	/// チュートリアル中かどうか
	/// </summary>
	public static bool IsTutorial(TutorialStep step)
	{
		// Every step other than Finished counts as tutorial, Init included.
		return step != TutorialStep.Finished;
	}

	/// <summary>
	/// タップガイドの表示
	/// </summary>
	public static IObservable<TutorialGuide> ShowTapGuide(Transform guideTransform, float arrowAngle = 0.0f)
	{
		HideTapGuide();
		currentGuide = LoadTutorialGuide(SingletonMonoBehaviour<CommonUI>.Instance.transform);
		return currentGuide.ShowAsObservable(guideTransform, arrowAngle);
	}

	/// <summary>
	/// タップガイドの非表示
	/// </summary>
	public static void HideTapGuide()
	{
		if (currentGuide != null)
		{
			currentGuide.Hide();
			// The guide is destroyed, not just hidden, and the static reference is cleared so a
			// repeated call does nothing.
			UnityEngine.Object.Destroy(currentGuide.gameObject);
			currentGuide = null;
		}
	}

	/// <summary>
	/// ガイドのロード
	/// </summary>
	static TutorialGuide LoadTutorialGuide(Transform parent)
	{
		var prefab = Resources.Load<GameObject>("Tutorial/Prefabs/TutorialArrow");
		var instance = UnityEngine.Object.Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
		// worldPositionStays false keeps the prefab's local transform under the new parent.
		instance.transform.SetParent(parent.transform, false);
		return instance.GetComponent<TutorialGuide>();
	}
}
