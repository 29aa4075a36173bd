using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// アニメーションイベントで鳴らす効果音の一覧.
/// </summary>
public class SoundEventTrigger : MonoBehaviour
{
	/// <summary>
	/// 効果音1つ分(ピッチは範囲で持つ).
	/// </summary>
	[System.Serializable]
	public class Sound
	{
		public SoundEffect.Key key;
		public MinMaxRange pitch = new MinMaxRange(1f);
	}

	[SerializeField]
	List<Sound> soundList = new List<Sound>();

	public Sound GetSound(int index)
	{
		if (index < 0 || index >= soundList.Count) {
			return null;
		}
		return soundList[index];
	}

	/// <summary>アニメーションイベント: index 番の効果音を鳴らす.</summary>
	public void PlaySound(int index)
	{
		var sound = GetSound(index);
		if (sound == null) {
			return;
		}
		SoundEffect.PlaySE(SingletonMonoBehaviour<AudioService>.Instance, sound.key);
	}
}
