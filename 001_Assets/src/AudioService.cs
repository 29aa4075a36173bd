using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// BGM・効果音・ボイスの再生
/// 音は出さず、何が鳴っているかと音量を保持する
/// </summary>
public class AudioService : SingletonMonoBehaviour<AudioService> {
	private static readonly string VOICE_PATH_FORMAT = "Sounds/Voice/{0}";
	private static readonly int MAX_SOUND_CHANNELS  = 8;

	private readonly List<string> playingSounds = new List<string>();
	private readonly List<string> playingVoices = new List<string>();

	/// <summary>
	/// 設定されている BGM
	/// </summary>
	public AudioClip CurrentBGM { get; private set; }

	public bool IsPlayingBGM { get; private set; }

	public float BGMVolume { get; private set; }
	public float SEVolume { get; private set; }
	public float VoiceVolume { get; private set; }

	/// <summary>
	/// 鳴らした効果音 (新しい順に上限まで、止めるまで残る)
	/// </summary>
	public IList<string> PlayingSounds {
		get { return playingSounds.AsReadOnly(); }
	}

	/// <summary>
	/// 鳴っているボイス
	/// </summary>
	public IList<string> PlayingVoices {
		get { return playingVoices.AsReadOnly(); }
	}

	void Awake() {
		BGMVolume   = 1f;
		SEVolume    = 1f;
		VoiceVolume = 1f;
	}

	private Configuration CurrentConfiguration {
		get {
			var player = SingletonMonoBehaviour<UserService>.Instance.Player;
			return player != null ? player.Configuration : null;
		}
	}

	#region BGM
	public void SetBGM(AudioClip clip) {
		if (CurrentBGM != clip) {
			IsPlayingBGM = false;
		}
		CurrentBGM = clip;
	}

	public void PlayBGM() {
		IsPlayingBGM = CurrentBGM != null;
	}

	public void StopBGM() {
		IsPlayingBGM = false;
	}

	/// <summary>
	/// 設定画面の音量を反映する
	/// </summary>
	public void SetBGMVolume() {
		var configuration = CurrentConfiguration;
		if (configuration != null) {
			BGMVolume = Mathf.Clamp01(configuration.BgmVolume);
		}
	}

	/// <summary>
	/// 設定を保存せずに音量だけ変える (スライダー操作中)
	/// </summary>
	public void ChangeBGMVolume(float volume) {
		BGMVolume = Mathf.Clamp01(volume);
	}
	#endregion

	#region 効果音
	public void PlaySE(string assetPath) {
		if (string.IsNullOrEmpty(assetPath)) {
			return;
		}
		var clip = SingletonMonoBehaviour<ResourceService>.Instance.Load<AudioClip>(assetPath);
		if (clip == null) {
			return;
		}
		playingSounds.Insert(0, assetPath);
		if (playingSounds.Count > MAX_SOUND_CHANNELS) {
			playingSounds.RemoveAt(MAX_SOUND_CHANNELS);
		}
	}

	public void StopPlayingAllSound() {
		playingSounds.Clear();
	}

	public void SetSEVolume() {
		var configuration = CurrentConfiguration;
		if (configuration != null) {
			SEVolume = Mathf.Clamp01(configuration.SoundVolume);
		}
	}

	public void ChangeSEVolume(float volume) {
		SEVolume = Mathf.Clamp01(volume);
	}
	#endregion

	#region ボイス
	public void PlayVoice(string voiceName) {
		if (string.IsNullOrEmpty(voiceName)) {
			return;
		}
		var clip = SingletonMonoBehaviour<ResourceService>.Instance.Load<AudioClip>(string.Format(VOICE_PATH_FORMAT, voiceName));
		if (clip == null) {
			return;
		}
		// ボイスは同時に一つ
		playingVoices.Clear();
		playingVoices.Add(voiceName);
	}

	public void StopVoice(string voiceName) {
		playingVoices.Remove(voiceName);
	}

	public void StopPlayingAllVoice() {
		playingVoices.Clear();
	}

	public void SetVoiceVolume() {
		var configuration = CurrentConfiguration;
		if (configuration != null) {
			VoiceVolume = Mathf.Clamp01(configuration.VoiceVolume);
		}
	}

	public void ChangeVoiceVolume(float volume) {
		VoiceVolume = Mathf.Clamp01(volume);
	}
	#endregion
}
