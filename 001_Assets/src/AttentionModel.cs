/*
 * Shows a guard-result balloon above a unit. Create takes an instance of the attention prefab from
 * the object pool and places it under a parent. Prepare picks the sprite for the GuardResult and
 * positions the balloon over the unit, and OnFinish returns it to the pool or destroys it.
 * GetSpriteName is the one mapping from result to sprite, and IsAttentionExists reuses it to tell
 * whether a result has a balloon.
 */
using UnityEngine;
using UniRx;

public class AttentionModel : BattleUIBase {

    UISprite messageSprite;
    ObjectPoolHandler poolHandler;

    public static AttentionModel Create(ObjectPoolService pool, Transform parent)
    {
        var prefabObject = Resources.Load<GameObject>("Battle/Prefabs/UI/attention");
        var adderObject = pool.GetGameObject(prefabObject, parent);
        // The layer is copied to the whole hierarchy so the balloon is drawn by whichever camera
        // renders the parent's layer.
        adderObject.transform.ChangeLayerRecursively(parent.gameObject.layer);
        var model = adderObject.GetComponent<AttentionModel>();
        return model;
    }

    public void Prepare(UnitActor unit, GuardResult guardResult)
    {
        // Components are looked up on the first Prepare and cached for later calls on the same
        // instance.
        poolHandler = poolHandler ?? GetComponent<ObjectPoolHandler>();
        messageSprite = messageSprite ?? transform.FindComponent<UISprite>("message");
        messageSprite.spriteName = GetSpriteName(guardResult);
        messageSprite.MakePixelPerfect();

        transform.position = GetPosition(unit);
    }

    public void OnFinish()
    {
        if (poolHandler != null) {
            poolHandler.Despawn();
        } else {
            gameObject.transform.parent = null;
            Destroy(gameObject);
        }
    }

    Vector3 GetPosition(UnitActor unit)
    {
        // Gives the top centre of the character. For example, centre (1, 2, 5) with extents.y 0.5
        // gives (1, 2.5, 0); z is 0 because of the two-argument constructor.
        var pos = unit.CharacterModel.CenterPosition;
        return new Vector3(
            pos.x, 
            pos.y + unit.CharacterModel.Bounds.extents.y
        );
    }

    public static string GetSpriteName(GuardResult guardResult)
    {
        switch (guardResult) {
        case GuardResult.Good:
            return "GuardBalloonGood";
        case GuardResult.Perfect: 
            return "GuardBalloonPerfect";
        case GuardResult.Perfect2:
            return "GuardTwoPerfect";
        case GuardResult.Perfect3:
            return "GuardAllPerfect";
        // Any other GuardResult has no balloon and yields null.
        default:
            return null;
        }
    }

    public static bool IsAttentionExists(GuardResult guardResult)
    {
        var spriteName = GetSpriteName(guardResult);
        return spriteName.IsPresent();
    }
}
