/*
 * Holds the quest start and clear voice names from a server response and lazily builds the sound
 * asset paths for them.
 */
using System.Collections.Generic;

public class BattleConfiguration
{
	private List<string> assetBundlePaths;

	public string StartVoice
	{
		get;
		private set;
	}

	public string ClearVoice
	{
		get;
		private set;
	}

	public List<string> AssetBundlePaths
	{
		get
		{
			// The paths are built on first read and cached. A missing voice, or a null response,
			// leaves the list shorter or empty.
			if (assetBundlePaths == null)
			{
				List<string> list = new List<string>();
				string arg = "Sounds/Voice/{0}";
				if (!string.IsNullOrEmpty(StartVoice))
				{
					list.Add(string.Format(arg, StartVoice));
				}
				if (!string.IsNullOrEmpty(ClearVoice))
				{
					list.Add(string.Format(arg, ClearVoice));
				}
				assetBundlePaths = list;
			}
			return assetBundlePaths;
		}
	}

	public BattleConfiguration(API.BattleConfigurationResponse response)
	{
		if (response != null)
		{
			StartVoice = response.QuestStartVoice;
			ClearVoice = response.QuestClearVoice;
		}
	}
}
