/*
 * A base for gacha SpriteStudio animations that loads a prefab into a container, starts a chosen
 * animation and reports its end through an observable. PlayCore installs end and user-data
 * callbacks on the root, runs the beforePlay hook, activates the object and plays. Subclasses fill
 * animationObject, ssPartsRoot and animationIndex in PrepareGameObjects before calling Play. The
 * class also provides sound-effect frame callbacks, a mask fade-in tween and texture lookup for a
 * gacha result.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using Library_SpriteStudio;

public class GachaAnimationBase: SsWithChromaPackMaskBase
{
    /// <summary>
    /// Path prefix prepended by subclasses to the prefab paths they load.
    /// </summary>
    protected static readonly string PARENT_DIR = "Commons/Animation/Ss";

	protected int animationIndex;
    protected GameObject animationObject;
    protected Script_SpriteStudio_Root ssPartsRoot;
    /// <summary>
    /// Holds subscriptions owned by the animation; subclasses Clear it to stop or Dispose it on
    /// teardown.
    /// </summary>
    protected CompositeDisposable eventResources;
    protected SsCallbackObserver ssCallbackObserver;

    /// <summary>
    /// Optional hook that PlayCore invokes right before playback starts.
    /// </summary>
    protected Action beforePlay;
    protected Action<Library_SpriteStudio.Data.AttributeUserData> onUserDataCallback;

    public GachaAnimationBase()
    {
        this.eventResources = new CompositeDisposable();
        this.ssCallbackObserver = new SsCallbackObserver();
    }

    public virtual void Prepare(GachaAnimationFacade.Parameter parameter)
    {
    }

    public virtual void PrepareGameObjects(GachaAnimationFacade.Parameter parameter, GameObject containerObject)
    {
    }

    /// <summary>
    /// The callback observer is torn down before the base class teardown.
    /// </summary>
    public virtual void Teardown()
    {
        this.ssCallbackObserver.Teardown();
        base.Teardown();
    }

    public virtual IObservable<UniRx.Unit> Play()
    {
        // The default returns a Subject that never emits; subclasses override this to call
        // PlayCore.
        return new Subject<UniRx.Unit>();
    }

    public void Show()
    {
        this.animationObject.SetActive(true);
    }

    public void Hide()
    {
        // Any exception is swallowed, for example the null reference thrown when animationObject
        // was never created.
        try
        {
            this.animationObject.SetActive(false);
        }
        catch (Exception)
        {
        }
    }

    protected IObservable<UniRx.Unit> PlayCore(int animationIndex)
    {
        // Passes -1 as the initial frame.
        return PlayCore(animationIndex, -1);
    }

    protected IObservable<UniRx.Unit> PlayCore(int animationIndex, int frameInitial)
    {
        // Each call makes a new Subject and replaces the callbacks on ssPartsRoot, so only the
        // observable from the latest call is notified.
        var observable = new Subject<UniRx.Unit>();

        this.ssPartsRoot.FunctionPlayEnd = (Script_SpriteStudio_Root _, GameObject __) => {
            // When play ends the subject emits a single Unit and completes.
            observable.OnNext(UniRx.Unit.Default);
            observable.OnCompleted();
            return true;
        };
        this.ssPartsRoot.flagInstanceLoop = true;

        // Only the user data argument is forwarded, and only when onUserDataCallback is set.
        this.ssPartsRoot.FunctionUserData = (Script_SpriteStudio_Root _, string __, int ___, int ____, int _____, int ______, Library_SpriteStudio.Data.AttributeUserData data, bool ________) => {
            if (this.onUserDataCallback != null)
            {
                this.onUserDataCallback(data);
            }
        };

        if (this.beforePlay != null)
        {
            this.beforePlay();
        }

        // The object is activated before AnimationPlay so the animation plays on an active object.
        Show();
        this.ssPartsRoot.AnimationPlay(animationIndex, 1, frameInitial, 0f, Script_SpriteStudio_Root.PlayStyle.NO_CHANGE, string.Empty, int.MinValue, string.Empty, int.MaxValue);

        return observable;
    }

    /// <summary>
    /// Loads the prefab, adds it as a child with unit scale at the local origin on the 2D UI layer,
    /// and returns it inactive; Show activates it later.
    /// </summary>
    protected GameObject CreateAnimationObject(string animationPath, GameObject containerObject)
    {
        var source = SingletonMonoBehaviour<ResourceService>.Instance.Load<GameObject>(animationPath);
        var gameObject = NGUITools.AddChild(containerObject, source);
        gameObject.transform.localScale = Vector3.one;
        gameObject.transform.localPosition = Vector3.zero;
        gameObject.layer = LayerMask.NameToLayer("2D UI");
        gameObject.SetActive(false);

        return gameObject;
    }

    protected void PlayMaskAnimation(GameObject targetObject)
    {
        var animation = NGUITools.AddMissingComponent<TweenCallbackComponent>(targetObject);
        // Drives the mask value from 0 to 1 over 0.3 seconds after a 0.15 second delay, calling
        // SetMaskV on each step.
        var hash = iTween.Hash(
                       "from", 0f,
                       "to", 1f,
                       "time", 0.3f,
                       "easetype", "easeOutSine",
                       "delay", 0.15f
                   );

        animation.ValueTo(hash,
                          (float value) => {
                              SetMaskV(value);
                          }
                         );
    }

    /// <summary>
    /// Each entry maps a frame to a sound key and becomes a frame callback on ssCallbackObserver
    /// that plays that sound.
    /// </summary>
    protected void AddPlaySECallbacks(Dictionary<int, SoundEffect.Key> seMap)
    {
        var list = new List<SsCallback>();
        foreach (var pair in seMap)
        {
            var frame = pair.Key;
            var soundEffectKey = pair.Value;

            var callback = new SsCallback(frame, () => {
                PlayGachaSE(soundEffectKey);
            });
            this.ssCallbackObserver.Add(callback);
        }
    }

    /// <summary>
    /// Virtual, so subclasses can change how the sound is played.
    /// </summary>
    protected virtual void PlayGachaSE(SoundEffect.Key soundEffectKey)
    {
        SoundEffect.PlaySE(SingletonMonoBehaviour<AudioService>.Instance, soundEffectKey);
    }

    protected Texture2D FindTexture(GachaResult gachaResult)
    {
        if (gachaResult.IsUnit)
        {
            // A unit's illustration comes from its master id; for example, id 123 loads
            // Units/Illust/123, and a null result falls back to Units/Illust/1.
            var path = string.Format("Units/Illust/{0}",
                                     gachaResult.Response.UnitGachaResult.MasterId);
            var resource = SingletonMonoBehaviour<ResourceService>.Instance.Load<Texture2D>(path);
            if (resource == null)
            {
                resource = SingletonMonoBehaviour<ResourceService>.Instance.Load<Texture2D>("Units/Illust/1"); 
            }

            return resource;
        }
        else
        {
            // Items use their sprite's texture, with a fixed material texture when the sprite is
            // null.
            var sprite = gachaResult.ItemSprite;
            if (sprite != null)
            {
                return sprite.texture;
            }

            return SingletonMonoBehaviour<ResourceService>.Instance.Load<Texture2D>("Items/Unitcompositematerial/1");
        }
    }
}
