/*
 * A rarity effect animation that loads one shared prefab and selects one of its named animations
 * by rarity id. It is prepared either from gacha parameters using the rarest id or directly for
 * the my page, and played through the base PlayCore.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using Library_SpriteStudio;

public class GachaRarityAnimation : GachaAnimationBase
{
    /// <summary>
    /// Ids 1 to 6 map to animation names inside the single shared prefab.
    /// </summary>
    public static readonly Dictionary<int, string> RARITY_ANIMATION_NAME_MAP = new Dictionary<int, string>() {
        { 1, "star1" },
        { 2, "syar2" },
        { 3, "rare" },
        { 4, "gekirare" },
        { 5, "chogekirare_pur" },
        { 6, "chogekirare_red" }
    };

    public override void PrepareGameObjects(GachaAnimationFacade.Parameter parameter, GameObject containerObject)
    {
        PrepareGameObjectsCore(containerObject, parameter.RarestId);
    }

    public void PrepareOnMyPage(GameObject containerObject, int rarityId)
    {
        PrepareGameObjectsCore(containerObject, rarityId);
    }

    protected void PrepareGameObjectsCore(GameObject containerObject, int rarityId)
    {
        // Every rarity uses the same prefab; only the animation index chosen by SetRarity differs.
        var path = PARENT_DIR + "/Gacha/Awake/awake/Prefab/matome";
        this.animationObject = CreateAnimationObject(path, containerObject);
        this.ssPartsRoot = this.animationObject.GetComponent<Script_SpriteStudio_Root>();

        SetRarity(rarityId);
    }

    public override void Teardown()
    {
        this.eventResources.Dispose();
        base.Teardown();
    }

    public override IObservable<UniRx.Unit> Play()
    {
        return PlayCore(this.animationIndex);
    }

    public void SetRarity(int rarityId)
    {
        // An id missing from the map leaves animationIndex unchanged, so the previously selected
        // animation plays, or the default index if none was set.
        if (RARITY_ANIMATION_NAME_MAP.ContainsKey(rarityId))
        {
            var animationName = RARITY_ANIMATION_NAME_MAP[rarityId];
            this.animationIndex = this.ssPartsRoot.IndexGetAnimation(animationName);
        }
    }
}
