/*
 * Shows a pooled damage-number popup. Spawn places it with a small random tilt and offset. Prepare
 * fills in the numbers and plays the animation state chosen from the appearance type. The
 * animation's finish hook then returns the popup to the pool.
 */
using UnityEngine;
using System;
using UniRx;

/// <summary>
/// ダメージアニメーションレイヤー。UnitActorに紐づくprefabから重ねる事でアニメーションさせる。
/// </summary>
public class DamageAnimationModel : MonoBehaviour {
    [SerializeField] Animator animator;
    [SerializeField] AnimationEventHook animationEventHook;
    [SerializeField] DamageNumbersModel damageNumbers;

    /// <summary>
    /// Awake runs once per instance, so the hook set here stays in place across pool reuse.
    /// </summary>
    void Awake() {
        // ヒットアニメ終了フックを受け取ったら、ゲームオブジェクトを消す。
        animationEventHook.onFinishHook = () => {
            ObjectPoolService.Instance.ReleaseGameObject(this.gameObject);
        };
    }

    // アニメーション前に行う初期化処理。
    // 表示ステートを決め、ダメージ数字の情報を初期化する。
    public void Prepare(Damage damage) {
        // 指定されたダメージ情報を元に表示プレハブのセットアップを行う。
        damageNumbers.Prepare(damage);

        // ダメージステートを表すアニメ名を求める。
        var name = this.GetAnimationStateName(damage.AppearanceType);
        // ダメージプレハブが使うアニメーターの再生。
        animator.Play(name);
    }

    // ダメージステートを表すアニメーション名を、ダメージ種別より求める。
    string GetAnimationStateName(DamageAppearanceType appearanceType) {
        // Types without a case, such as Regist or None, fall through to Hit.
        switch (appearanceType) {
            case DamageAppearanceType.Normal: return "Hit";
            case DamageAppearanceType.Cure: return "Hit";
            case DamageAppearanceType.Poison: return "Hit";
            case DamageAppearanceType.Advantage: return "HitSuperiority";
            case DamageAppearanceType.Disadvantage: return "HitInferiority";
            case DamageAppearanceType.Miss: return "Miss";
        }
        return "Hit";
    }

    public static DamageAnimationModel Spawn(Transform parent, Vector3 position) {
        position.z = 0;
        var prefab = Resources.Load<GameObject>("Battle/Prefabs/Game/damageAnimation");
        var instance = ObjectPoolService.Instance.GetGameObject(prefab, parent, position, false);
        instance.SetActive(true);
        // Tilts by a random angle between -5 and 5 degrees, then nudges the popup in local space
        // by up to 0.02 in x and 0.01 in y.
        instance.transform.localRotation = Quaternion.Euler(0, 0, UnityEngine.Random.Range(0f, 10f) - 5f);
        instance.transform.Translate(new Vector3(UnityEngine.Random.Range(-0.02f, 0.02f), UnityEngine.Random.Range(-0.01f, 0.01f), 0));
        return instance.GetComponent<DamageAnimationModel>();
    }
}
