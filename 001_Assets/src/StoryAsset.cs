/*
 * Gathers the asset names a story response lists and turns them into resource paths.
 * PrepareStoryAssets queues every path with ResourceService under the Story load level, starts a
 * fetch, and resolves its Deferred when the fetch is done. The loader methods then read resources
 * through the same path builders, so queueing and loading always agree on each path.
 */
using System.Collections.Generic;
using UnityEngine;
using Promises;

public class StoryAsset
{
	public StoryAsset()
	{
		BgmList = new List<string>();
		SoundEffectList = new List<string>();
		VoiceList = new List<string>();
		BackgroundList = new List<string>();
		CharacterIdList = new List<string>();
	}

	/// <summary>
	/// Chains to the parameterless constructor first so the lists exist before FromResponse adds to
	/// them.
	/// </summary>
	public StoryAsset(API.StoryResponse response) : this()
	{
		FromResponse(response);
	}

	public List<string> BgmList { get; set; }
	public List<string> SoundEffectList { get; set; }
	public List<string> VoiceList { get; set; }
	public List<string> BackgroundList { get; set; }
	public List<string> CharacterIdList { get; set; }

	/// <summary>
	/// Appends rather than replaces, so calling it twice on one instance lists every name twice.
	/// Each entry is stored through ToString.
	/// </summary>
	public void FromResponse(API.StoryResponse response)
	{
		response.Bgms.ForEach(bgm => BgmList.Add(bgm.ToString()));

		response.SoundEffects.ForEach(se => SoundEffectList.Add(se.ToString()));

		response.Voices.ForEach(voice => VoiceList.Add(voice.ToString()));

		response.Backgrounds.ForEach(bg => BackgroundList.Add(bg.ToString()));

		response.CharacterIds.ForEach(characterId => CharacterIdList.Add(characterId.ToString()));
	}

	public string FrameSpritePath
	{
		get { return "Sprites/Story/Frame/StoryFrame"; }
	}

	/// <summary>
	/// Header and footer are named sprites taken from the frame path, which is the path
	/// WillFetchFrame queues.
	/// </summary>
	public Sprite FrameHeaderSprite
	{
		get { return ResourceService.Instance.LoadSprite(FrameSpritePath, "StoryFrameHeader"); }
	}

	public Sprite FrameFooterSprite
	{
		get { return ResourceService.Instance.LoadSprite(FrameSpritePath, "StoryFrameFooter"); }
	}

	/// <summary>
	/// Plain concatenation: a name such as b01 gives Sounds/Bgm/b01.
	/// </summary>
	public string BgmPath(string bgmName)
	{
		return "Sounds/Bgm/" + bgmName;
	}

	public AudioClip Bgm(string bgmName)
	{
		return ResourceService.Instance.Load<AudioClip>(BgmPath(bgmName));
	}

	public string SoundEffectPath(string soundEffectName)
	{
		return "Sounds/Se/" + soundEffectName;
	}

	public AudioClip SoundEffect(string soundEffectName)
	{
		return ResourceService.Instance.Load<AudioClip>(SoundEffectPath(soundEffectName));
	}

	public string VoicePath(string voiceName)
	{
		return "Sounds/Voice/" + voiceName;
	}

	public AudioClip Voice(string voiceName)
	{
		return ResourceService.Instance.Load<AudioClip>(VoicePath(voiceName));
	}

	public string BackgroundPath(string backgroundId)
	{
		return "Sprites/Background/Story/" + backgroundId;
	}

	public Sprite Background(string backgroundId)
	{
		return ResourceService.Instance.LoadSprite(BackgroundPath(backgroundId));
	}


	public string CharacterPath(string characterId)
	{
		return "Sprites/Story/Character/" + characterId;
	}

	public Sprite Character(string characterId)
	{
		return ResourceService.Instance.LoadSprite(CharacterPath(characterId));
	}

	public string FacePath(string characterId)
	{
		return "Sprites/Story/Face/" + characterId;
	}

	/// <summary>
	/// faceId picks a sprite by name from those stored at the character's face path.
	/// </summary>
	public Sprite Face(string characterId, string faceId)
	{
		return ResourceService.Instance.LoadSprite(FacePath(characterId), faceId);
	}

	public string CharacterPositionModelPath(string characterId)
	{
		return "Datas/Story/Position/" + characterId;
	}

	public Story.CharacterPositionModel CharacterPositionModel(string characterId)
	{
		return ResourceService.Instance.LoadScriptableObject <Story.CharacterPositionModel>(CharacterPositionModelPath(characterId));
	}

	/// <summary>
	/// WillFetchStoryAssets runs before Fetch so every path is queued first. The returned Deferred
	/// resolves only from that fetch's Done callback.
	/// </summary>
	public Promises.Deferred PrepareStoryAssets()
	{
		var deffered = new Deferred();

		WillFetchStoryAssets();
		ResourceService.Instance.Fetch()
			.Done(() =>
			{
				deffered.Resolve();
			});

		return deffered;
	}

	public void WillFetchStoryAssets()
	{
		// The load level is added before any path is queued.
		ResourceService.Instance.AddLoadLevel(ResourceLoadLevel.Story);
		WillFetchBgms();
		WillFetchSoundEffects();
		WillFetchVoices();
		WillFetchBackgrounds();
		WillFetchCharacters();
		WillFetchFrame();
	}

	void WillFetchBgms()
	{
		foreach(var bgmName in BgmList)
		{
			ResourceService.Instance.WillFetch(BgmPath(bgmName));
		}
	}

	void WillFetchSoundEffects()
	{
		foreach(var soundEffectName in SoundEffectList)
		{
			ResourceService.Instance.WillFetch(SoundEffectPath(soundEffectName));
		}
	}

	void WillFetchVoices()
	{
		foreach(var voiceName in VoiceList)
		{
			ResourceService.Instance.WillFetch(VoicePath(voiceName));
		}
	}

	void WillFetchBackgrounds()
	{
		foreach(var bgName in BackgroundList)
		{
			ResourceService.Instance.WillFetch(BackgroundPath(bgName));
		}
	}

	/// <summary>
	/// Each character id queues three paths: body sprite, face sprites and position data.
	/// </summary>
	void WillFetchCharacters()
	{
		foreach(var characterId in CharacterIdList)
		{
			ResourceService.Instance.WillFetch(CharacterPath(characterId));
			ResourceService.Instance.WillFetch(FacePath(characterId));
			ResourceService.Instance.WillFetch(CharacterPositionModelPath(characterId));
		}
	}

	void WillFetchFrame()
	{
		ResourceService.Instance.WillFetch(FrameSpritePath);
	}
}
