using System;
using UnityEngine;

/// <summary>
/// ボタンを押したときに効果音を鳴らす
/// </summary>
public class SoundEffectComponent : MonoBehaviour {
	public SoundEffect.Key soundEffectKey = SoundEffect.Key.EnterSmall;

	/// <summary>
	/// 鳴らす直前に呼ばれる (鳴らす効果音を差し替えるため)
	/// </summary>
	public Action beforeAction;

	void Awake() {
		AddMissingEvent();
	}

	/// <summary>
	/// ボタンの onClick に効果音の再生が無ければ加える
	/// (onClick を入れ替えた後に呼ぶ)
	/// </summary>
	public void AddMissingEvent() {
		var button = GetComponent<UIButton>();
		if (button == null) {
			return;
		}
		EventDelegate.Add(button.onClick, PlaySE);
	}

	public void PlaySE() {
		if (beforeAction != null) {
			beforeAction();
		}
		SoundEffect.PlaySE(SingletonMonoBehaviour<AudioService>.Instance, soundEffectKey);
	}
}
