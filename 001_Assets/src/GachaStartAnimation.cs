/*
 * Plays the gacha opening animation. The prefab is normal for a free gacha and gold otherwise. Its
 * "koredesu" animation plays with per-frame sounds, and a user-data callback starts the Iona
 * animation on the text "Iona_tap". Prepare does nothing, so all setup happens in
 * PrepareGameObjects. The LoopGear sound repeats every 20 frames until StopLoopSE or Teardown
 * disposes it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using Library_SpriteStudio.Data;

public class GachaStartAnimation : GachaAnimationBase
{
    private IonaAnimation ionaStartAnimation;

    /// <summary>
    /// Frame-to-sound table. The LoopGear entry at frame 34 starts a repeating sound in PlayGachaSE
    /// instead of playing once.
    /// </summary>
    private readonly Dictionary<int, SoundEffect.Key> BEGINING_FRAME_SE_MAP = new Dictionary<int, SoundEffect.Key>() {
        { 0, SoundEffect.Key.OpenDoor },
        { 1, SoundEffect.Key.Gacha01 },
        { 14, SoundEffect.Key.FallGear },
        { 19, SoundEffect.Key.LandingGear },
        { 20, SoundEffect.Key.Gacha02 },
        { 26, SoundEffect.Key.EngageGear },
        { 27, SoundEffect.Key.Gacha03 },
        { 34, SoundEffect.Key.LoopGear },
        { 35, SoundEffect.Key.Gacha04 },
        { 43, SoundEffect.Key.ActivateTv }
    };

    /// <summary>
    /// Prefab paths; free gachas use the normal one. PARENT_DIR is put in front in GetBeginingPath.
    /// </summary>
    private static readonly string BEGINING_GOLD = "gacha/Beginning/gacha/Prefab/matome";
    private static readonly string BEGINING_NORMAL = "gacha/Beginning/normal1/Prefab/matome";

    /// <summary>
    /// Bundle paths, picked by the same free/paid rule as the prefab paths.
    /// </summary>
    private static readonly string BEGINING_ASSET_BUNDLE_GOLD = "gacha/Beginning/gacha";
    private static readonly string BEGINING_ASSET_BUNDLE_NORMAL = "gacha/Beginning/normal1";

    private IDisposable loopGearDisposable;

    public GachaStartAnimation(IonaAnimation ionaStartAnimation)
    {
        this.ionaStartAnimation = ionaStartAnimation;
    }

    public override void Prepare (GachaAnimationFacade.Parameter parameter)
    {
    }

    public override void PrepareGameObjects (GachaAnimationFacade.Parameter parameter, GameObject containerObject)
    {
        var path = GetBeginingPath(parameter.gacha);
        animationObject = CreateAnimationObject (path, containerObject);
        ssPartsRoot = animationObject.GetComponent<Script_SpriteStudio_Root> ();
        animationIndex = ssPartsRoot.IndexGetAnimation ("koredesu");

        // Routes SpriteStudio user-data events to OnUserDataCallback.
        onUserDataCallback = OnUserDataCallback;

        // ====================

        ssCallbackObserver.Prepare (ssPartsRoot);
        AddPlaySECallbacks(BEGINING_FRAME_SE_MAP);
    }

    public override void Teardown ()
    {
        eventResources.Dispose ();
        base.Teardown ();
    }

    public string GetAssetBundlePath (Gacha gacha)
    {
        var path = (gacha.IsFree) ? BEGINING_ASSET_BUNDLE_NORMAL : BEGINING_ASSET_BUNDLE_GOLD;
        return PARENT_DIR + "/" + path;
    }

	public override IObservable<UniRx.Unit> Play ()
	{
		return base.PlayCore(animationIndex);
	}

    protected void OnUserDataCallback(AttributeUserData data)
    {
        // Exact text match; all other user data is ignored.
        if(data.Text == "Iona_tap"){
            ionaStartAnimation.Play();
        }
    }

    // -------------------- private --------------------

    private string GetBeginingPath (Gacha gacha)
    {
        var path = (gacha.IsFree) ? BEGINING_NORMAL : BEGINING_GOLD;
        return PARENT_DIR + "/" + path;
    }

    protected override void PlayGachaSE(SoundEffect.Key soundEffectKey)
    {
        if (soundEffectKey == SoundEffect.Key.LoopGear){
            // The subscription is added to eventResources, so Teardown also ends the repeat even
            // if StopLoopSE is never called.
            this.loopGearDisposable = Observable.IntervalFrame(20).Subscribe(_ => {
                    SoundEffect.PlaySE (AudioService.Instance, soundEffectKey);
                    }).AddTo(eventResources);
        } else {
            SoundEffect.PlaySE (AudioService.Instance, soundEffectKey);
        }
    }

    /// <summary>
    /// Does nothing if LoopGear never played. Otherwise it ends the 20-frame repeat.
    /// </summary>
    public void StopLoopSE()
    {
        if(this.loopGearDisposable != null){
            this.loopGearDisposable.Dispose();
        }
    }
}
