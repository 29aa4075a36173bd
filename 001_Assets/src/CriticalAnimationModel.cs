/*
 * Spawns a pooled critical-hit animation overlay under a parent at a given position, and returns
 * it to the object pool when its animation reports completion. Spawn resets local scale and
 * rotation so that a reused or reparented instance starts unscaled and unrotated.
 */
using UnityEngine;
using UniRx;

/// <summary>
/// クリティカルアニメーションレイヤー。UnitActorに紐づくprefabから重ねる事でアニメーションさせる。
/// </summary>
public class CriticalAnimationModel : MonoBehaviour {
    [SerializeField] Animator animator;
    [SerializeField] AnimationEventHook animationEventHook;

    public static CriticalAnimationModel Spawn(Transform parent, Vector3 position) {
        var prefab = Resources.Load<GameObject>("Battle/Prefabs/UI/CriticalAnimation");
        var instance = ObjectPoolService.Instance.GetGameObject(prefab, parent, position, false);
        instance.transform.localScale = Vector3.one;
        instance.transform.localRotation = Quaternion.identity;
        return instance.GetComponent<CriticalAnimationModel>();
    }

    void Awake() {
        // ヒットアニメ終了フックを受け取ったら、ゲームオブジェクトを消す。
        animationEventHook.onFinishHook = () => {
            ObjectPoolService.Instance.ReleaseGameObject(this.gameObject);
        };
    }
}
