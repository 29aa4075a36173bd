/*
 * Plays the battle's time-up and finish effects as coroutines. Each one plays a sound, spawns a
 * prefab under the GuildBattleEnd child of the L6 UI layer and then yields for a fixed time, so a
 * caller can run the effects one after the other.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GuildBattleEndEffect : GuildBattleMonoBehaviour
{

	private readonly string TIME_UP_EFFECT_PREFAB_PATH = "GuildBattle/Prefabs/GuildBattleTimeup";
	private readonly float TIME_UP_EFFECT_TIME = 3f;
	private readonly float TIME_UP_EFFECT_DESTROY_TIME = 2f;

	private readonly string END_EFFECT_PREFAB_PATH = "GuildBattle/Prefabs/GuildBattleEndEffect";
	private readonly float END_EFFECT_TIME = 2f;

	private UnityEngine.Object timeUpEffectPrefab;
	private UnityEngine.Object endEffectPrefab;
	private Transform effectParent;

	#region Property
	/// <summary>
	/// Loaded on first use and cached. While the load returns null, every access tries loading
	/// again.
	/// </summary>
	public UnityEngine.Object TimeUpEffectPrefab 
	{
		get 
		{
			if(timeUpEffectPrefab == null)
			{
				timeUpEffectPrefab = Resources.Load(TIME_UP_EFFECT_PREFAB_PATH);
			}
			return timeUpEffectPrefab; 
		} 
	}

	public UnityEngine.Object EndEffectPrefab 
	{
		get 
		{
			if(endEffectPrefab == null)
			{
				endEffectPrefab = Resources.Load(END_EFFECT_PREFAB_PATH);
			}
			return endEffectPrefab; 
		} 
	}

	public Transform EffectParent 
	{
		get 
		{
			if(effectParent == null)
			{
				effectParent = UILayer.L6Transform.FindChild("GuildBattleEnd");
			}
			return effectParent; 
		} 
	}
	#endregion

	public IEnumerator GuildBattleTimeUpCoroutine()
	{
		SoundEffect.PlaySE(SingletonMonoBehaviour<AudioService>.Instance, SoundEffect.Key.GuildBattleTimeup);
		var go = Instantiate(TimeUpEffectPrefab, Vector3.zero, Quaternion.identity) as GameObject;
		// worldPositionStays false keeps the prefab's local layout under the UI parent.
		go.transform.SetParent(EffectParent, false);
		// The object is destroyed after 2 s while the coroutine waits 3 s, leaving about 1 s with
		// nothing on screen.
		Destroy(go, TIME_UP_EFFECT_DESTROY_TIME);

		yield return new WaitForSeconds(TIME_UP_EFFECT_TIME);
	}

	public IEnumerator GuildBattleEndEffectCoroutine()
	{
		SoundEffect.PlaySE(SingletonMonoBehaviour<AudioService>.Instance, SoundEffect.Key.GuildBattleFinish);
		// Unlike the time-up effect, this instance is not destroyed here and stays after the
		// coroutine ends.
		var go = Instantiate(EndEffectPrefab, Vector3.zero, Quaternion.identity) as GameObject;
		go.transform.SetParent(EffectParent, false);

		yield return new WaitForSeconds(END_EFFECT_TIME);
	}
}
