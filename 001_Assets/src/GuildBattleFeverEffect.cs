/*
 * Keeps the guild battle view mode in step with the fever state. Prepare caches GuildBattle and
 * its fever data, and the other methods depend on it. After that, Update returns to the Normal
 * view each frame once fever ends. UpdateView refreshes the BGM and switches to Fever without
 * animation when fever is on and no fever effect is pending. FeverStartEffectCoroutine closes the
 * detail popup, plays the start effect and then switches to Fever.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

public class GuildBattleFeverEffect : GuildBattleMonoBehaviour
{
	private GuildBattle guildBattleData;
	private GuildBattleFeverData feverData;

	private UnityEngine.Object feverEffectPrefab;

	private readonly string FEVER_EFFECT_PREFAB_PATH = "GuildBattle/Prefabs/GuildBattleFeverEffect";
	private readonly float FEVER_EFFECT_WAIT_TIME = 0.3f;
	private readonly float FEVER_EFFECT_DESTROY_TIME = 2f;
	private readonly float VIEW_CHANGE_TIME = 0.5f;

	#region Property
	public bool IsPrepared { get; private set; }

	public UnityEngine.Object FeverEffectPrefab 
	{
		get 
		{
			if(feverEffectPrefab == null)
			{
				feverEffectPrefab = Resources.Load(FEVER_EFFECT_PREFAB_PATH);
			}
			return feverEffectPrefab; 
		} 
	}
	#endregion

	#region Public
	public void Prepare()
	{
		guildBattleData = SingletonMonoBehaviour<GuildBattle>.Instance;
		feverData = SingletonMonoBehaviour<GuildBattle>.Instance.Fetch.Fever;
		IsPrepared = true;
	}

	public void UpdateView()
	{
		UpdateBgm();
		ChangeViewTypeIfFeverEffectEnded();
	}

	public void Update()
	{
		// Guards the per-frame check until Prepare has cached the data it reads.
		if(!IsPrepared) return;
		ChangeViewTypeWhenFeverEnd();
	}

	public IEnumerator FeverStartEffectCoroutine()
	{
		// The detail popup is closed so it does not stay on top of the fever effect.
		GuildBattleDetailPopup.Instance.Close();
		SoundEffect.PlaySE(SingletonMonoBehaviour<AudioService>.Instance, SoundEffect.Key.GuildBattleFever);
		var go = Instantiate(FeverEffectPrefab, Vector3.zero, Quaternion.identity) as GameObject;
		go.transform.SetParent(this.transform, false);
		Destroy(go, FEVER_EFFECT_DESTROY_TIME);

		yield return new WaitForSeconds(FEVER_EFFECT_WAIT_TIME);

		// The switch happens 0.3 s into the 2 s effect; the coroutine then waits 0.5 s more, 0.8 s
		// in total.
		ChangeViewType(GuildBattle.ViewType.Fever, true);
		yield return new WaitForSeconds(VIEW_CHANGE_TIME);
	}
	#endregion

	#region Private
	// when fever ends, return to the normal view
	private void ChangeViewTypeWhenFeverEnd()
	{
		if(guildBattleData.CurrentViewType != GuildBattle.ViewType.Fever) return;
		if(feverData.IsFever) return;

		ChangeViewType(GuildBattle.ViewType.Normal, true);
	}

	// when the view is normal while fever is active and no fever effect is pending, switch to the fever view
	private void ChangeViewTypeIfFeverEffectEnded()
	{
		if(guildBattleData.CurrentViewType != GuildBattle.ViewType.Normal) return;
		if(!feverData.IsFever) return;
		if(guildBattleData.Fetch.Effects.Fever) return;

		ChangeViewType(GuildBattle.ViewType.Fever, false);
	}

	private void ChangeViewType(GuildBattle.ViewType viewType, bool isAnimate)
	{
		// Returning early on the current view means the background and BGM change only on a real
		// transition. The background change always uses 1f, whatever isAnimate says.
		if(guildBattleData.CurrentViewType == viewType) return;

		guildBattleData.CurrentViewType = viewType;
		UILayer.Background.ChangeViewType(viewType, 1f);
		UpdateBgm();
	}

	private void UpdateBgm() 
	{
		// Reads bgmPath from the cached fever data each time, so it uses whatever that object
		// holds now.
		Page.PrepareBGM(feverData.bgmPath);
	}
	#endregion
}
