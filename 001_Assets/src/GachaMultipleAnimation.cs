/*
 * One result's reveal animation in a multiple-pull gacha. PrepareGameObjects(parameter, container,
 * index) picks the result, loads the prefab for its rarity or the item prefab, and registers frame
 * callbacks: the character appears, and a jingle plays. BeforePlay sets the texture one frame
 * after play starts, masked to hidden for units. At the appear frame, OnAppear fades the mask in
 * and plays the shared rarity animation. Stop cancels pending work and hides the object so it can
 * be reused.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using Library_SpriteStudio;

public class GachaMultipleAnimation : GachaAnimationBase
{
    /// <summary>
    /// Keyed by rarity ids 1 to 5; a unit result with any other id makes the indexer throw
    /// KeyNotFoundException.
    /// </summary>
    private static readonly Dictionary<int, string> RARITY_ANIMATION_PATH_MAP = new Dictionary<int, string>() {
        { 1, "Gacha/Part/normal/Prefab/normal" },
        { 2, "Gacha/Part/normal2/Prefab/normal2" },
        { 3, "Gacha/Part/rare3/Prefab/rare3" },
        { 4, "Gacha/Part/4/Prefab/4" },
        { 5, "Gacha/Part/5/Prefab/5" }
    };
    private static readonly string ITEM_ANIMATION_PATH = "Gacha/Part/item/Prefab/rare";

    private static readonly int CHARA_APPEAR_FRAME_NORMAL = 1;
    private static readonly int CHARA_APPEAR_FRAME_4 = 7;
    private static readonly int CHARA_APPEAR_FRAME_5 = 13;
    /// <summary>
    /// Shared rarity animation that is shown and played when a unit appears.
    /// </summary>
    private GachaRarityAnimation rarityAnimation;

    private Script_SpriteStudio_Root charaAppearRoot;

    private GachaResult gachaResult;

    public GachaMultipleAnimation(GachaRarityAnimation multipleRarityAnimation)
    {
        this.rarityAnimation = multipleRarityAnimation;
    }

    public void PrepareGameObjects(GachaAnimationFacade.Parameter parameter, GameObject containerObject, int index)
    {
        var gachaResultList = parameter.multipleGachaResultList;
        if (gachaResultList.Count <= 0)
        {
            return;
        }

        // The result at index is stored before the overridden method reads it. An empty list
        // returns early and keeps the earlier result, and index must be within the list.
        this.gachaResult = gachaResultList[index];

        // overriden method
        PrepareGameObjects(parameter, containerObject);
    }

    public override void PrepareGameObjects(GachaAnimationFacade.Parameter parameter, GameObject containerObject)
    {
        var animationPath = gachaResult.IsUnit ?
                            RARITY_ANIMATION_PATH_MAP[gachaResult.RarityId] : ITEM_ANIMATION_PATH;
        var path = PARENT_DIR + "/" + animationPath;

        // A previously created object is only deactivated, not destroyed, when this instance is
        // prepared again.
        if (this.animationObject != null)
        {
            this.animationObject.SetActive(false);
        }

        this.animationObject = CreateAnimationObject(path, containerObject);
        this.ssPartsRoot = this.animationObject.GetComponent<Script_SpriteStudio_Root>();
        this.animationIndex = this.ssPartsRoot.IndexGetAnimation("koredesu");

        Prepare(this.animationObject, this.ssPartsRoot);

        this.beforePlay = BeforePlay;

        // The observer is bound to the new root before the frame callbacks are added to it.
        this.ssCallbackObserver.Prepare(this.ssPartsRoot);

        var normalFrame = GetCharaAppearFrame(gachaResult.RarityId);
        var normalCallback = new SsCallback(normalFrame, OnAppear);
        this.ssCallbackObserver.Add(normalCallback);

        // SE
        var jingleKey = (gachaResult.RarityId < 5) ? SoundEffect.Key.GACHA_JINGLE_04B : SoundEffect.Key.GACHA_JINGLE_05;

        // The jingle key is 04B for rarities below 5 and 05 for 5 and above.
        var jingleFrame = GetJingleFrame(gachaResult.RarityId);

        var jingleCallback = new SsCallback(jingleFrame, () => {
            PlayGachaSE(jingleKey);
        });
        this.ssCallbackObserver.Add(jingleCallback);
    }

    private int GetCharaAppearFrame(int rarityId)
    {
        var appearFrame = CHARA_APPEAR_FRAME_NORMAL;
        if (rarityId == 4)
        {
            appearFrame = CHARA_APPEAR_FRAME_4;
        }
        else if (rarityId == 5)
        {
            appearFrame = CHARA_APPEAR_FRAME_5;
        }
        return appearFrame;
    }

    private int GetJingleFrame(int rarityId)
    {
        // The jingle frame is the appear frame except for rarity 5, which is delayed by 4: rarity
        // 5 gives 13 + 4 = 17, rarity 4 gives 7, and the others give 1.
        var normalFrame = GetCharaAppearFrame(rarityId);
        if (rarityId == 5)
        {
            normalFrame += 4;
        }
        return normalFrame;
    }

    public override void Teardown()
    {
        // Dispose ends eventResources for good, whereas Stop uses Clear so the animation can be
        // prepared and played again.
        this.eventResources.Dispose();

        base.Teardown();
    }

    public override IObservable<UniRx.Unit> Play()
    {
        return PlayCore(this.animationIndex);
    }

    public void Stop()
    {
        // Clear disposes any pending BeforePlay timer, so a texture is not applied after the stop.
        this.eventResources.Clear();
        Hide();
    }

    private void BeforePlay()
    {
        // The texture is applied one Update frame after play starts. Items get a plain texture.
        // Units get a mask set to 0, so they stay hidden until OnAppear's tween raises it.
        Observable.TimerFrame(1, FrameCountType.Update)
        .Subscribe(_ => {
            var texture2d = FindTexture(this.gachaResult);

            if (!gachaResult.IsUnit)
            {
                SetTexture(texture2d, "character_MIX");
            }
            else
            {
                PrepareMask(texture2d, "character_MIX");
                SetMaskV(0f);
            }
        }).AddTo(this.eventResources);
    }

    private void OnAppear()
    {
        // Items have no appear effect and do not trigger the rarity animation.
        if (!gachaResult.IsUnit)
        {
            return;
        }

        var appearPartsName = GetAppearPartsName(this.gachaResult.RarityId);
        this.charaAppearRoot = FindPartsRoot(appearPartsName);
        var appearObject = this.charaAppearRoot.gameObject;
        PlayMaskAnimation(appearObject);

        this.rarityAnimation.Show();
        this.rarityAnimation.Play();
    }

    private string GetAppearPartsName(int rarityId)
    {
        // These names select the appear part inside the rarity prefab, matching the keys of
        // RARITY_ANIMATION_PATH_MAP.
        switch (rarityId)
        {
        case 1:
            return "normal";
        case 2:
            return "normal2";
        case 3:
            return "rare3";
        case 4:
            return "CharaA";
        case 5:
            return "Chara";
        default:
            return string.Empty;
        }
    }
}
