using System;
using UniRx;
using UnityEngine;

/// <summary>
/// バトル開始時のフィーバー演出.
/// </summary>
public class Fever : MonoBehaviour
{
    public enum Mode
    {
        None        = 0,    // フィーバーなし.
        Fever       = 1,    // フィーバー.
        SuperFever  = 2,    // 超フィーバー.
    }

    static readonly string PREFAB_PATH = "Battle/Prefabs/UI/Fever";
    static readonly float PLAY_SECONDS = 2.5f;

    public static Fever Create(Mode mode, Transform parent)
    {
        var prefab = Resources.Load<GameObject>(PREFAB_PATH);
        var instance = NGUITools.AddChild(parent.gameObject, prefab);
        instance.name = string.Format("Fever{0}", (int)mode);
        return instance.AddMissingComponent<Fever>();
    }

    public void SetActive(bool isActive)
    {
        gameObject.SetActive(isActive);
    }

    /// <summary>
    /// モードごとのアニメーションを再生し、終わると1回通知する.
    /// </summary>
    public IObservable<UniRx.Unit> PlayAsObserveble(Mode mode)
    {
        SetActive(true);
        var animator = GetComponent<Animator>();
        if (animator != null) {
            animator.Play(mode.ToString());
        }
        return Observable.Timer(TimeSpan.FromSeconds(PLAY_SECONDS)).AsUnitObservable();
    }
}
