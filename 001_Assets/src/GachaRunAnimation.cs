/*
 * Plays the gacha result animation for one draw. Prepare stores the draw's rarity, grade-up, item
 * and collapse flags and turns them into an AppearType. That type picks the prefab and the
 * part-name lists. PrepareGameObjects reads those fields, so it must run after Prepare. It creates
 * the prefab, finds the "koredesu" animation and registers frame callbacks on ssCallbackObserver:
 * one for the character reveal, one per sound effect, and an optional Iona cut-in. BeforePlay, set
 * as the beforePlay hook, applies the first result's texture one frame later. HideCharacter and
 * StopWithoutLoopTarget let callers control the running parts afterwards.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.Assertions;

public class GachaRunAnimation : GachaAnimationBase {
	/// <summary>
	/// Asset bundle per AppearType. None has no entry, so GetAssetBundlePath returns an empty
	/// string for it.
	/// </summary>
	private static readonly Dictionary<AppearType, string> APPEAR_ASSET_BUNDLE_PATH_MAP = new Dictionary<AppearType, string> () {
		{ AppearType.NormalN, "gacha/appear/normal/normal2" },
		{ AppearType.NormalHR, "gacha/appear/normal/chageao" },
		{ AppearType.NormalSR, "gacha/appear/normal/chageaka" },
		{ AppearType.Item, "gacha/appear/normal/normalitem" },
		{ AppearType.GoldHR, "gacha/appear/gold/chageao" },
		{ AppearType.GoldSR, "gacha/appear/gold/chageaka" },
		{ AppearType.GoldUR, "gacha/appear/gold/chage" },
		{ AppearType.GradeUpSR, "gacha/appear/gradeup/chageao" },
		{ AppearType.GradeUpUR, "gacha/appear/gradeup/chageaka" },
	};

	/// <summary>
	/// Prefab path inside the bundle for each AppearType; PARENT_DIR is put in front. None has no
	/// entry, so GetAppearPath returns an empty string for it.
	/// </summary>
	private static readonly Dictionary<AppearType, string> APPEAR_PATH_MAP = new Dictionary<AppearType, string>() {
		{ AppearType.NormalN, "gacha/Appear/Normal/normal2/Prefab/matome2" },
		{ AppearType.NormalHR, "gacha/Appear/Normal/chageao/Prefab/matome" },
		{ AppearType.NormalSR, "gacha/Appear/Normal/chageaka/Prefab/matome" },
		{ AppearType.Item, "gacha/Appear/Normal/normalitem/Prefab/matome2" },
		{ AppearType.GoldHR, "gacha/Appear/Gold/chageao/Prefab/matome" },
		{ AppearType.GoldSR, "gacha/Appear/Gold/chageaka/Prefab/matome" },
		{ AppearType.GoldUR, "gacha/Appear/Gold/chage/Prefab/matome" },
		{ AppearType.GradeUpSR, "gacha/Appear/Gradeup/chageao/Prefab/matome" },
		{ AppearType.GradeUpUR, "gacha/Appear/Gradeup/chageaka/Prefab/matome" },
	};

	/// <summary>
	/// Parent-object names whose SpriteStudio children keep playing through StopWithoutLoopTarget.
	/// Item's list is empty, so every part stops for items. Prepare reads this map with the
	/// indexer, so None throws KeyNotFoundException there.
	/// </summary>
	private static readonly Dictionary<AppearType, List<string>> LOOP_TARGET_MAP = new Dictionary<AppearType, List<string>>() {
		{ AppearType.NormalN, new List<string>() {
				"matome3"
			}
		},
		{ AppearType.NormalHR, new List<string>() {
				"loop",
				"matome3",
			}
		},
		{ AppearType.NormalSR, new List<string>() {
				"loop",
				"matome3",
			}
		},
		{ AppearType.Item, new List<string>() {
			}
		},
		{ AppearType.GoldHR, new List<string>() {
				"loop",
				"chage4:b",
				"door_matome:a_1",
				"matome3",
			}
		},
		{ AppearType.GoldSR, new List<string>() {
				"loop",
				"chageaka:b",
				"hikari5:a_1",
				"door_matome:a_1",
				"matome3",
			}
		},
		{ AppearType.GoldUR, new List<string>() {
				"hikari_model:a_1_1",
				"matome3_2",
			}
		},
		{ AppearType.GradeUpSR, new List<string>() {
				"loop:a_1",
				"door_matome:a_1",
				"chage4:b",
				"hikari5:a_1",
				"matome3",
			}
		},
		{ AppearType.GradeUpUR, new List<string>() {
				"hikari_b",
				"chageaka:b",
				"matome3",
			}
		},
	};

	/// <summary>
	/// Parent-object names whose SpriteStudio children HideCharacter deactivates. Prepare also
	/// reads this map with the indexer, so every AppearType it can get needs an entry.
	/// </summary>
	private static readonly Dictionary<AppearType, List<string>> CHARA_APPEAR_PARTS_NAME_MAP = new Dictionary<AppearType, List<string>>() {
		{ AppearType.NormalN, new List<string>() {
				"CharaAppear:a",
			}
		},
		{ AppearType.NormalHR, new List<string>() {
				"CharaAppear:a",
				"loop"
			}
		},
		{ AppearType.NormalSR, new List<string>() {
				"CharaAppear:a",
				"loop",
				"chageenmatome:a"
			}
		},
		{ AppearType.Item, new List<string> () {
				"CharaAppear:a_1_1",
			}
		},
		{ AppearType.GoldHR, new List<string>() {
				"CharaAppear:a",
				"loop",
				"chage4:b"
			}
		},
		{ AppearType.GoldSR, new List<string>() {
				"CharaAppear:a",
				"loop",
				"hikari5:a_1",
			}
		},
		{ AppearType.GoldUR, new List<string>() {
				"Chara:a",
				"hikari5:a",
				"orora:a",
				"hikari_model:a_1_1",
				"wa_matome:a",
			}
		},
	    { AppearType.GradeUpSR, new List<string>() {
				"CharaAppear:a",
				"loop:a_1",
				"door_matome:a_1",
				"chage4:b",
				"hikari5:a_1",
			}
		},
		{ AppearType.GradeUpUR, new List<string>() {
				"CharaAppear:a",
				"hikari5_5:a",
				"zentai_2:a",
				"wa_matome:a",
				"hikari_b",
			}
		},
	};

	/// <summary>
	/// Frame-to-sound table for the normal reveal. Explode at 91 lines up with APPEAR_TIME_NORMAL
	/// (92). PrepareGameObjects adds the icon flick at frame 102 on a copy of this table.
	/// </summary>
	private static readonly Dictionary<int, SoundEffect.Key> APPEAR_FRAME_SE_MAP = new Dictionary<int, SoundEffect.Key> () {
		{ 3, SoundEffect.Key.StartGear },
		{ 4, SoundEffect.Key.Gacha05 },
		{ 21, SoundEffect.Key.SpinGear },
		{ 55, SoundEffect.Key.CollectEnegey },
		{ 91, SoundEffect.Key.Explode },
		{ 92, SoundEffect.Key.Gacha06 }
	};

	/// <summary>
	/// Same sounds as the normal table, but Explode and Gacha06 move to 131/132 for the longer
	/// grade-up reveal. PrepareGameObjects adds the icon flick at frame 142.
	/// </summary>
	private static readonly Dictionary<int, SoundEffect.Key> GRADE_UP_APPEAR_FRAME_SE_MAP = new Dictionary<int, SoundEffect.Key> () {
		{ 3, SoundEffect.Key.StartGear },
		{ 4, SoundEffect.Key.Gacha05 },
		{ 21, SoundEffect.Key.SpinGear },
		{ 55, SoundEffect.Key.CollectEnegey },
		{ 131, SoundEffect.Key.Explode },
		{ 132, SoundEffect.Key.Gacha06 }
	};

	/// <summary>
	/// Used alone for the collapse reveal, with no icon-flick frame added.
	/// </summary>
	private static readonly Dictionary<int, SoundEffect.Key> COLLAPSE_FRAME_SE_MAP = new Dictionary<int, SoundEffect.Key> () {
		{ 1, SoundEffect.Key.Patolamp },
		{ 3, SoundEffect.Key.SpinGear },
		{ 14, SoundEffect.Key.CollectEnegey2 },
		{ 15, SoundEffect.Key.Gacha05 },
		{ 40, SoundEffect.Key.SpinGear },
		{ 94, SoundEffect.Key.CloseUpUnit },
		{ 105, SoundEffect.Key.CloseUpUnit },
		{ 114, SoundEffect.Key.CloseUpUnit },
		{ 131, SoundEffect.Key.GachaJingle2 },
		{ 132, SoundEffect.Key.Explode },
		{ 133, SoundEffect.Key.Gacha06 }
	};

	/// <summary>
	/// Frame at which OnCharacterAppear fires. Collapse uses 130, grade-up uses 150, and everything
	/// else uses 92.
	/// </summary>
	private static readonly int APPEAR_TIME_NORMAL = 92;
	private static readonly int APPEAR_TIME_COLLAPSE = 130;
	private static readonly int APPEAR_TIME_GRADEUP = 150;
	/// <summary>
	/// Frame at which the Iona cut-in starts, when HasIonaCutin allows it.
	/// </summary>
	private static readonly int APPEAR_TIME_IONA = 10;

	private IonaAnimation ionaRunAnimation;
	private GachaRarityAnimation rarityAnimation;

	private bool isCollapse;
	private int rarestId;
	private int unitMasterId;
	private bool willGradeUp;
	private bool isItem;
	private AppearType appearType;

	private Script_SpriteStudio_Root charaAppearRoot;

	private List<string> loopObjectNameList;
	private List<string> characterObjectNameList;

	private GachaResult firstResult;

	/// <summary>
	/// Both animations are owned outside and only started, shown or hidden from the frame
	/// callbacks.
	/// </summary>
	public GachaRunAnimation (IonaAnimation ionaRunAnimation, GachaRarityAnimation rarityAnimation)
	{
		this.ionaRunAnimation = ionaRunAnimation;
		this.rarityAnimation = rarityAnimation;
	}

	// -------------------- public class --------------------

	public enum AppearType {
		None,
		NormalN,
		NormalHR,
		NormalSR,
		GoldHR,
		GoldSR,
		GoldUR,
		GradeUpSR,
		GradeUpUR,
		Item,
	}

	// -------------------- base --------------------

	private bool HasIonaCutin {
		// Rarity 4 or higher always gets the cut-in. Rarity 3 gets it only with a grade-up, e.g.
		// rarestId 3 with willGradeUp is true and without it is false.
		get { return 4 <= rarestId || (3 <= rarestId && willGradeUp); }
	}

	public override void Prepare (GachaAnimationFacade.Parameter parameter)
	{
		// Collapse is only rarity 5 without grade-up. Rarity 6 maps to GoldUR but is not a
		// collapse.
		isCollapse = (parameter.RarestId == 5 && !parameter.willGradeUp);
		rarestId = parameter.RarestId;
		unitMasterId = parameter.MasterId;
		willGradeUp = parameter.willGradeUp;
		isItem = parameter.IsItem;
		appearType = GetAppearType (parameter.gacha, parameter.RarestId, parameter.willGradeUp, parameter.IsItem);
		firstResult = parameter.firstResult;

		// Registers the texture and mask setup that must run before playback starts.
		beforePlay = BeforePlay;
		loopObjectNameList = LOOP_TARGET_MAP [appearType];
		characterObjectNameList = CHARA_APPEAR_PARTS_NAME_MAP [appearType];
	}

	public override void PrepareGameObjects (GachaAnimationFacade.Parameter parameter, GameObject containerObject)
	{
		var animationPath = GetAppearPath (appearType);
		animationObject = CreateAnimationObject (animationPath, containerObject);
		ssPartsRoot = animationObject.GetComponent<Script_SpriteStudio_Root> ();
		animationIndex = ssPartsRoot.IndexGetAnimation ("koredesu");

		// ====================

		ssCallbackObserver.Prepare (ssPartsRoot);

		// Collapse is checked first. isCollapse already excludes grade-up, so at most one override
		// applies.
		var appearSetTime = APPEAR_TIME_NORMAL;
		if (isCollapse) {
			appearSetTime = APPEAR_TIME_COLLAPSE;
		} else if (willGradeUp) {
			appearSetTime = APPEAR_TIME_GRADEUP;
		}
		var characterAppearCallback = new SsCallback (appearSetTime, OnCharacterAppear);
		ssCallbackObserver.Add (characterAppearCallback);

		if (isCollapse) {
			AddPlaySECallbacks (COLLAPSE_FRAME_SE_MAP);
		} else {
			// Rarity below 5 flicks with IconFlick, and 5 or higher with IconFlickUR.
			var explodeKey = (rarestId < 5) ? SoundEffect.Key.IconFlick : SoundEffect.Key.IconFlickUR;
			// A new dictionary takes the Add call, so the static frame tables are never changed
			// between runs.
			var frameKeyMap = new Dictionary<int, SoundEffect.Key> ();
			if (parameter.willGradeUp) {
				frameKeyMap.Merge (GRADE_UP_APPEAR_FRAME_SE_MAP);
				frameKeyMap.Add (142, explodeKey);
			} else {
				frameKeyMap.Merge (APPEAR_FRAME_SE_MAP);
				frameKeyMap.Add (102, explodeKey);
			}
			AddPlaySECallbacks (frameKeyMap);
		}

		if (HasIonaCutin) {
			var ionaAnimationCallback = new SsCallback (APPEAR_TIME_IONA, OnIonaAppear);
			ssCallbackObserver.Add (ionaAnimationCallback);
		}
	}

	public override void Teardown ()
	{
		// Disposes this animation's event subscriptions before the base teardown.
		eventResources.Dispose ();
		base.Teardown ();
	}

	public override IObservable<UniRx.Unit> Play ()
	{
		return PlayCore (animationIndex);
	}

	/// <summary>
	/// Matches on the parent's name, not the part's own name. GetComponentsInChildren also returns
	/// the root component on animationObject itself.
	/// </summary>
	public void HideCharacter ()
	{
		foreach (Script_SpriteStudio_Root animation in animationObject.GetComponentsInChildren <Script_SpriteStudio_Root> ()) {
			if (characterObjectNameList.Contains (animation.transform.parent.name)) {
				animation.gameObject.SetActive (false);
			}
		}
	}

	/// <summary>
	/// Stops every SpriteStudio part whose parent name is not in loopObjectNameList. The listed
	/// parts keep animating, e.g. "loop" and "matome3" for NormalHR.
	/// </summary>
	public void StopWithoutLoopTarget ()
	{
		foreach (Script_SpriteStudio_Root animation in animationObject.GetComponentsInChildren <Script_SpriteStudio_Root> ()) {
			if (!loopObjectNameList.Contains (animation.transform.parent.name)) {
				animation.AnimationStop ();
			}
		}
	}

	// -------------------- private --------------------

	private void OnIonaAppear ()
	{
		// The cut-in hides itself once its play observable emits.
		ionaRunAnimation.Play ().Subscribe (_ => {
			ionaRunAnimation.Hide ();
		});
	}

	private void OnCharacterAppear ()
	{
		// Items skip both the character reveal and the rarity animation.
		if (isItem) {
			return;
		}

		// Collapse skips the mask reveal. Its mask was already set to 1 with the close-up texture
		// in BeforePlay.
		if (!isCollapse) {
			string appearPartsName = GetAppearPartsName (rarestId);
			charaAppearRoot = FindPartsRoot (appearPartsName);
			var appearCharacterObject = charaAppearRoot.gameObject;

			// 受け取ったキャラのテクスチャを適用
			PlayMaskAnimation (appearCharacterObject);
		}

		rarityAnimation.Show ();
		rarityAnimation.Play ();
	}

	/// <summary>
	/// 5 gives "Chara", 4 gives "CharaA", and every other id, including 6, gives "CharaAppear".
	/// </summary>
	private string GetAppearPartsName (int rarityId)
	{
		switch (rarityId) {
		case 5:
			return "Chara";
		case 4:
			return "CharaA";
		default:
			return "CharaAppear";
		}
	}

	private void BeforePlay ()
	{
		// The texture is looked up at once. Applying it and preparing the parts waits one frame
		// through TimerFrame(1).
		var texture = FindTexture (firstResult);
		Observable
			.TimerFrame (1).Subscribe (_ => {
				// This is the base Prepare(GameObject, root) overload, not the Parameter one
				// above.
				Prepare (animationObject, ssPartsRoot);
				if (isItem) {
					SetTexture (texture, "character_MIX");
				} else {
					PrepareMask (texture, "character_MIX");
					if (isCollapse) {
						PrepareCloseUp (unitMasterId);
						// Collapse starts with the mask value at 1, other reveals at 0.
						SetMaskV (1f);
					} else {
						SetMaskV (0f);
					}
				}

			});
	}

	/// <summary>
	/// For a free gacha, the item flag wins, then 1–2 → NormalN, 3 → HR, 4 → SR. For a paid gacha,
	/// isItem is ignored: 3 → GoldHR, 4/5 split on grade-up (e.g. 5 with grade-up → GradeUpUR), 6 →
	/// GoldUR. Any other combination logs an error and returns None.
	/// </summary>
	private AppearType GetAppearType (Gacha gacha, int rarestId, bool willGradeUp, bool isItem)
	{
		if (gacha.IsFree) {
			if (isItem) {
				return AppearType.Item;
			}

			switch (rarestId) {
			case 1:
			case 2:
				return AppearType.NormalN;
			case 3:
				return AppearType.NormalHR;
			case 4:
				return AppearType.NormalSR;
			}
		} else {
			switch (rarestId) {
			case 3:
				return AppearType.GoldHR;
			case 4:
				return willGradeUp ? AppearType.GradeUpSR : AppearType.GoldSR;
			case 5:
				return willGradeUp ? AppearType.GradeUpUR : AppearType.GoldUR;
			case 6:
				return AppearType.GoldUR;
			}
		}
		Debug.LogError ("Not Found rarity id : " + rarestId);
		return AppearType.None;
	}

	/// <summary>
	/// Uses the appearType set by Prepare, so Prepare must be called first.
	/// </summary>
	public string GetAssetBundlePath ()
	{
		if (!APPEAR_ASSET_BUNDLE_PATH_MAP.ContainsKey (appearType)) {
			return string.Empty;
		}
		return PARENT_DIR + "/" + APPEAR_ASSET_BUNDLE_PATH_MAP [appearType];
	}

	private string GetAppearPath (AppearType appearType)
	{
		if (!APPEAR_PATH_MAP.ContainsKey (appearType)) {
			return string.Empty;
		}
		return PARENT_DIR + "/" + APPEAR_PATH_MAP [appearType];
	}

	/// <summary>
	/// Points every material whose name starts with "up_MIX" at the unit's gacha-up texture.
	/// Because the loop walks ssPartsRoot.TableMaterial, all parts sharing those materials change.
	/// </summary>
	private void PrepareCloseUp (int unitMasterId)
	{
		// マテリアル置き換え
		var filterType = "up_MIX";
		var gachaUpPath = Unit.GetGachaUpPath (this.unitMasterId);
		Texture2D upCharacterTexture = ResourceService.Instance.Load<Texture2D> (gachaUpPath);
		// When the unit's texture fails to load, the fixed "Units/Gachaup/255" texture is used.
		if (upCharacterTexture == null) {
			upCharacterTexture = ResourceService.Instance.Load<Texture2D> ("Units/Gachaup/255");
		}
		for (int index = 0; index < ssPartsRoot.TableMaterial.Length; index++) {
			var material = ssPartsRoot.TableMaterial [index];
			if (material.name.StartsWith (filterType)) {
				material.mainTexture = upCharacterTexture;
			}
		}
	}
}
