/*
 * Switches the guild battle background between its normal and fever sets, each made of an animator
 * and a group of objects. `ChangeViewType` sets both animators' speed and fires the show trigger
 * on the chosen set and the hide trigger on the other. It also activates only that set's objects.
 * `Create` instantiates the prefab under a parent. `Prepare` then syncs the view to the current
 * type at speed 10. `UpdateViewOnce` starts the object tweens on both sets.
 */
using UnityEngine;

/// <summary>
/// ギルドバトルの背景オブジェクト制御を行います
/// </summary>
public class GuildBattleBackground : MonoBehaviour
{
    /// <summary>
    /// アニメーションによって通常状態に遷移するトリガー名
    /// </summary>
    public readonly string VIEW_ANIMATION_TRIGGER = "down";

    /// <summary>
    /// アニメーションによって通常状態の表示を隠し始めるトリガー名
    /// </summary>
    public readonly string HIDE_ANIMATION_TRIGGER = "up";

    /// <summary>
    /// 通常ギルドバトルの背景オブジェクト
    /// </summary>
    [SerializeField]
    private GuildBattleBackgroundObjects backgroundObjectsNormal;

    /// <summary>
    /// フィーバーギルドバトルの背景オブジェクト
    /// </summary>
    [SerializeField]
    private GuildBattleBackgroundObjects backgroundObjectsFever;

    /// <summary>
    /// 通常ギルドバトル用のアニメーター
    /// </summary>
    [SerializeField]
    private Animator normalAnimator;

    /// <summary>
    /// フィバーギルドバトル用のアニメーター
    /// </summary>
    [SerializeField]
    private Animator feverAnimator;

    /// <summary>
    /// アセットバンドル名
    /// </summary>
    public static readonly string ASSET_BUNDLE_NAME = "guildbattle/prefabs/guildbattlebackground";

    /// <summary>
    /// プレハブのパス
    /// </summary>
    private static readonly string PREFAB_PATH = "GuildBattle/Prefabs/GuildBattleBackground";

    /// <summary>
    /// 通常ギルドバトルの背景オブジェクト
    /// </summary>
    public GuildBattleBackgroundObjects BackgroundObjectsNormal
    {
        get
        {
            return backgroundObjectsNormal;
        }
    }

    /// <summary>
    /// フィーバーギルドバトルの背景オブジェクト
    /// </summary>
    public GuildBattleBackgroundObjects BackgroundObjectsFever
    {
        get
        {
            return backgroundObjectsFever;
        }
    }

    /// <summary>
    /// 通常ギルドバトル用のアニメーター
    /// </summary>
    public Animator NormalAnimator
    {
        get
        {
            return this.normalAnimator;
        }
    }

    /// <summary>
    /// フィバーギルドバトル用のアニメーター
    /// </summary>
    public Animator FeverAnimator
    {
        get
        {
            return this.feverAnimator;
        }
    }

    /// <summary>
    /// 開始時の設定を行います
    /// </summary>
    public void Prepare()
    {
        // 現在の背景に合わせて初期化
        ChangeViewType(SingletonMonoBehaviour<GuildBattle>.Instance.CurrentViewType, 10.0f);
    }

    /// <summary>
    /// 表示の更新を行います
    /// </summary>
    public void UpdateViewOnce()
    {
        // Tweens start on both sets, not only the visible one. The flag passed is false for the
        // normal set and true for the fever set.
        BackgroundObjectsNormal.StartObjectsTween(false);
        BackgroundObjectsFever.StartObjectsTween(true);
    }

    /// <summary>
    /// ギルドバトルの背景表示を変更します
    /// </summary>
    /// <param name="viewType"></param>
    /// <param name="speed"></param>
    public void ChangeViewType(GuildBattle.ViewType viewType, float speed = 1.0f)
    {
        // The speed stays on both animators until the next call. `Prepare` passes 10, while later
        // calls without a speed reset playback to 1.
        FeverAnimator.speed = speed;
        NormalAnimator.speed = speed;

        // A view type other than Normal or Fever changes only the animator speed and leaves the
        // triggers and objects as they were.
        switch (viewType)
        {
            case GuildBattle.ViewType.Normal:
                // Firing both triggers together moves one set into view while the other hides, so
                // the two sets swap in a single step.
                NormalAnimator.SetTrigger(VIEW_ANIMATION_TRIGGER);
                FeverAnimator.SetTrigger(HIDE_ANIMATION_TRIGGER);
                BackgroundObjectsNormal.SetActiveObjects(true);
                BackgroundObjectsFever.SetActiveObjects(false);
                break;
            case GuildBattle.ViewType.Fever:
                NormalAnimator.SetTrigger(HIDE_ANIMATION_TRIGGER);
                FeverAnimator.SetTrigger(VIEW_ANIMATION_TRIGGER);
                BackgroundObjectsNormal.SetActiveObjects(false);
                BackgroundObjectsFever.SetActiveObjects(true);
                break;
        }
    }

    public static GuildBattleBackground Create(Transform parent)
    {
        var prefab = SingletonMonoBehaviour<ResourceService>.Instance.Load<GameObject>(PREFAB_PATH);
        // `NGUITools.AddChild` creates the prefab instance as a child of `parent`.
        var go = NGUITools.AddChild(parent.gameObject, prefab);
        // Copying the prefab's name drops the "(Clone)" suffix that Unity adds to instances.
        go.name = prefab.name;
        // `GetComponent` returns null if the loaded prefab has no `GuildBattleBackground` on its
        // root.
        var comp = go.GetComponent<GuildBattleBackground>();
        return comp;
    }
}
