/*
 * Enables and disables a fixed set of buttons through their colliders and tween targets. The
 * constructor captures the 3D and 2D colliders that are enabled at that moment, and each button's
 * tweenTarget. DisableColliders turns the colliders off and clears every tweenTarget.
 * EnableColliders turns them back on, restores the saved targets and resets each button to Normal.
 */
using System.Collections.Generic;
using UnityEngine;
using UniLinq;

public class UIButtonManager
{
    List<UIButton> buttonList;

    // UIButton自身ではなくcolliderを管理する
    // UIDragScorllView下にあるCappedSlider等が対応できていない
    private List<Collider> colliderList;
    private List<Collider2D> collider2DList;

    private Dictionary<UIButton, GameObject> tweenTargetMap;

    public UIButtonManager(List<UIButton> buttonList)
    {
        this.buttonList = buttonList;
        // Colliders that are disabled at construction are not captured, so EnableColliders never
        // turns them on.
        this.colliderList = buttonList
            .Select(button => button.GetComponent<Collider>())
            .Where(collider => collider != null && collider.enabled).ToList();
        this.collider2DList = buttonList
            .Select(button => button.GetComponent<Collider2D>())
            .Where(collider => collider != null && collider.enabled).ToList();

        // A snapshot taken at construction. Buttons that had no tweenTarget then keep a null
        // target after EnableColliders.
        this.tweenTargetMap = new Dictionary<UIButton, GameObject>();
        buttonList.ForEach(button =>
        {
            button.CacheDefaultColor(); // 圧縮ロード失敗した場合にデフォルトカラーがキャッシュできないので
            if (button.tweenTarget != null)
            {
                this.tweenTargetMap[button] = button.tweenTarget;
            }
        });
    }

    public void EnableColliders()
    {
        // The null checks skip colliders destroyed since construction.
        this.colliderList.Where(collider => collider != null).Do(collider => { collider.enabled = true; });
        this.collider2DList.Where(collider => collider != null).Do(collider => { collider.enabled = true; });

        buttonList.ForEach(b =>
        {
            if (this.tweenTargetMap.ContainsKey(b))
            {
                // Restored before SetState so the state change tweens the original target again.
                b.tweenTarget = this.tweenTargetMap[b];
            }
            // SetState内でisEnableds等を評価して見た目を更新する
            b.SetState(UIButtonColor.State.Normal, true);
        });
    }

    public void DisableColliders()
    {
        this.colliderList.Where(collider => collider != null).Do(collider => { collider.enabled = false; });
        this.collider2DList.Where(collider => collider != null).Do(collider => { collider.enabled = false; });

        // UIButton上のTweenColorが効いてしまうためtweenTargetを破棄する
        buttonList.ForEach(b =>
        {
            b.tweenTarget = null;
        });
    }
}
