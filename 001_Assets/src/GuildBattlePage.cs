/*
 * Drives the guild battle page. Prepare wires each of the three area buttons to its area data and
 * to a throttled click handler, prepares the ability list and the quick log, and restores the
 * target marker for an area that was already selected. UpdateViewOnce places each enemy area's
 * defending unit at a fixed art position. UpdateView refreshes buttons, log and ability list, and
 * does nothing until Prepare has run. Area buttons and art positions are both indexed by the area
 * type value minus one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using UniRx;

public class GuildBattlePage : GuildBattleUIBase
{
	#region フィールド

	[SerializeField]
	List<GuildBattlePageAreaItem> areaItemList;

	[SerializeField]
	GuildBattleQuickSystemLog quickSystemLog;

	[SerializeField]
	GuildBattleAbilityList guildBattleAbilityList;

	/// <summary>
	/// Set at the end of Prepare; UpdateView returns early while it is false, so refreshes
	/// requested before preparation are ignored.
	/// </summary>
	bool isPrepared = false;

	/// <summary>
	/// Art positions per area, in the same order as the area item list: entry 0 is for area value 1
	/// and entry 2 is for area value 3.
	/// </summary>
	readonly List<Vector3> ART_POSITIONS = new List<Vector3>()
	{
		new Vector3(-158f, -85f, 0f),
		new Vector3(7f, 8f, 0f),
		new Vector3(185f, -72f, 0f),
	};

	#endregion


	#region プロパティ

	public List<GuildBattlePageAreaItem> AreaItemList
	{
		get { return areaItemList; }
	}
	public GuildBattleQuickSystemLog QuickSystemLog
	{
		get { return quickSystemLog; }
	}

	public GuildBattleAbilityList GuildBattleAbilityList
	{
		get { return guildBattleAbilityList; }
	}

	#endregion


	#region 公開メソッド

	/// <summary>
	/// 情報を準備する
	/// </summary>
	public void Prepare()
	{
		PrepareAreaButton(GuildBattle.AreaType.A);
		PrepareAreaButton(GuildBattle.AreaType.B);
		PrepareAreaButton(GuildBattle.AreaType.C);

		GuildBattleAbilityList.Prepare();

		var currentArea = SingletonMonoBehaviour<GuildBattle>.Instance.CurrentSelectArea;
		// Restores the marker for an area chosen before this page was prepared; None means nothing
		// has been selected yet.
		if (currentArea != GuildBattle.AreaType.None)
		{
			EffectManager.CreateTargetMarker(currentArea);
		}

		QuickSystemLog.Prepare();
		isPrepared = true;
	}

	/// <summary>
	/// 各エリアボタンの情報を準備する
	/// </summary>
	/// <param name="area"></param>
	private void PrepareAreaButton(GuildBattle.AreaType area)
	{
		//エリアボタンの情報を更新
		//各エリアのゲージなど
		var button = GetAreaButton(area);
		button.Prepare(area);
		// ThrottleFirst lets the first click through and drops further clicks for 0.5 seconds.
		// AddTo ties the subscription's lifetime to this component's GameObject.
		button.Button.OnClickAsObservable().ThrottleFirst(System.TimeSpan.FromSeconds(0.5)).Subscribe(_ => OnClickArea(area)).AddTo(this);
	}

	/// <summary>
	/// 一回の表示だけでいい情報を更新する
	/// </summary>
	public void UpdateViewOnce()
	{
		for (int i = 1; i <= GuildBattle.AREA_MAX; i++)
		{
			Unit unit = SingletonMonoBehaviour<GuildBattle>.Instance.GetEnemyArea(i).Unit;
			GetAreaButton(i).UpdateViewOnce(unit, GetArtPosition(GuildBattle.ToAreaType(i)));
		}
	}

	/// <summary>
	/// 情報を更新する
	/// </summary>
	public void UpdateView()
	{
		if (!isPrepared)
		{
			return;
		}
		
		for (int i = 1; i <= GuildBattle.AREA_MAX; i++)
		{
			GetAreaButton(i).UpdateView();
		}

		QuickSystemLog.UpdateView();

		GuildBattleAbilityList.UpdateView();
	}

	/// <summary>
	/// エリアタイプ1～3からAreaButtonItemを取得する
	/// </summary>
	/// <param name="area"></param>
	/// <returns></returns>
	private GuildBattlePageAreaItem GetAreaButton(int area)
	{
		return GetAreaButton(GuildBattle.ToAreaType(area));
	}

	/// <summary>
	/// エリアタイプからAreaButtonItemを取得する
	/// </summary>
	/// <param name="area"></param>
	/// <returns></returns>
	public GuildBattlePageAreaItem GetAreaButton(GuildBattle.AreaType area)
	{
		if (area == GuildBattle.AreaType.None)
		{
			return null;
		}
		// Example: area value 2 reads list index 1, so the list must hold one item per area in
		// area order.
		return AreaItemList[(int)area - 1];
	}

	/// <summary>
	/// エリアをクリックした時の処理
	/// </summary>
	/// <param name="area"></param>
	void OnClickArea(GuildBattle.AreaType area)
	{
		// Moves the marker and then records the selection, which Prepare reads back later to
		// restore the marker.
		EffectManager.CreateTargetMarker(area);
		SingletonMonoBehaviour<GuildBattle>.Instance.CurrentSelectArea = area;
	}

	/// <summary>
	/// エリアタイプからArt配置時の表示位置を取得する
	/// </summary>
	/// <param name="area"></param>
	/// <returns></returns>
	public Vector3 GetArtPosition(GuildBattle.AreaType area)
	{
		if (area == GuildBattle.AreaType.None)
		{
			return Vector3.zero;
		}
		return ART_POSITIONS[(int)area - 1];
	}

	#endregion

}
