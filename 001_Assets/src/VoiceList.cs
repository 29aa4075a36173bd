/*
 * An asset holding strings; Sample returns one chosen uniformly at random.
 */
using System;
using UnityEngine;

public class VoiceList : ScriptableObject {
	public string[] voiceList;

	public string Sample()
	{
		var index = UnityEngine.Random.Range(0, voiceList.Length);
		return voiceList[index];	
	}
}
