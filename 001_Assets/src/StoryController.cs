/*
 * Drives the story scene. It reads quest progress from the resume parameters. It then either
 * fetches assets and plays the story or goes straight to BattleController. In both cases the Story
 * scene is unloaded once the switch completes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Story;
using Promises;
using UnityEngine.SceneManagement;

public class StoryController : AppController
{
	private Dictionary<string, object> parameter;
	private QuestProgressData questProgressData;

	public override void OnLSWillResume(object parameterObject, Action<bool> completion)
	{
		parameter = (Dictionary<string, object>) parameterObject;
		// The parameter must be a dictionary with a QuestProgressData under this key, or the cast
		// or the lookup throws.
		questProgressData = (QuestProgressData) parameter["QuestProgressData"];

		PerformanceService.Instance.WasteEnergy(this);

		completion.Invoke(true);
	}

	public override void OnLSResume()
	{
		LoadingManager.Instance.Show(!questProgressData.IsTutorial ? LoadingType.QuestLoading : LoadingType.TutorialLoading);
		ShowRootView();

		if (!questProgressData.HasBattleProgressData)
		{
			ExecuteStory();
		}
		else
		{
			SwitchController("BattleController", parameter, _ =>
			{
				SceneManager.UnloadScene("Story");
			});
		}
	}

	void ExecuteStory()
	{
		FetchAssetBundles().Done(() =>
		{
			// The loading screen shown in OnLSResume is hidden only once the fetch has completed.
			LoadingManager.Instance.Hide();

			StoryService.Instance.Play().Done(() =>
			{
				SwitchController("BattleController", parameter, _ =>
				{
					SceneManager.UnloadScene("Story");
				});
			});
		});
	}

	Promise FetchAssetBundles()
	{
		StoryService.Instance.Prepare(questProgressData.Story);
		return ResourceService.Instance.Fetch();
	}

	public override void OnLSStop()
	{
		HideRootView();
	}

	public override void OnLSDestroy()
	{
	}
}
