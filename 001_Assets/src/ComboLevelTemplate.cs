/*
 * Defines combo levels, each with the combo count needed to reach it and a critical rate. The
 * sprite name is built from the level, for example "ComboLevel3".
 */
using System;
using System.Collections.Generic;


public class ComboLevelTemplate
{
	public int				Level { get; private set; }
	public int				ComboCount { get; private set; }
	public float			CriticalRate { get; private set; }
	public string			SpriteName { get; private set; }

	public ComboLevelTemplate( int level, int comboCount, float criticalRate )
	{
		this.Level			= level;
		this.ComboCount		= comboCount;
		this.CriticalRate	= criticalRate;

		this.SpriteName		= String.Format( "ComboLevel{0}", this.Level );
	}

	public static readonly List<ComboLevelTemplate> COMBO_LEVEL_TEMPLATE_LIST = new List<ComboLevelTemplate>
	{
		new ComboLevelTemplate( 0, 0, 0f ),
		new ComboLevelTemplate( 1, 10, 0.1f ),
		new ComboLevelTemplate( 2, 20, 0.2f ),
		new ComboLevelTemplate( 3, 50, 0.3f ),
		new ComboLevelTemplate( 4, 100, 0.5f ),
	};

	public static readonly Dictionary<int, float> comboCriticalRateMap = new Dictionary<int, float>
	{
		{  0, 0f },
		{ 20, 5f },
		{ 50, 10f },
		{ 100, 20f },
		{ 200, 30f },
		{ 350, 40f },
		{ 500, 50f },
		{ 999, 60f },
	};

	/// <summary>
	/// Walks the ascending list, keeps the last entry whose count is at most comboCount, and stops
	/// at the first larger one. For example, 35 gives level 2 and 150 gives level 4. A negative
	/// count returns null, because even level 0 needs 0.
	/// </summary>
	public static ComboLevelTemplate GetComboLevel(int comboCount)
	{
		ComboLevelTemplate result = null;
		foreach (var comboLevel in COMBO_LEVEL_TEMPLATE_LIST)
		{
			if (comboLevel.ComboCount <= comboCount)
			{
				result = comboLevel;
			}
			else
			{
				break;
			}
		}

		return result;
	}
}
