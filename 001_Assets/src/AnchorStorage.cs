using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 画面の部品をアンカーから一時的に外し（スライドで自由に動かすため）、後で元のアンカーに戻す.
/// </summary>
public class AnchorStorage : Singleton<AnchorStorage>
{
    class StoredAnchor
    {
        public UIRect rect;
        public Transform left;
        public Transform right;
        public Transform bottom;
        public Transform top;
    }

    readonly List<GameObject> targets = new List<GameObject>();
    readonly List<StoredAnchor> storedAnchors = new List<StoredAnchor>();

    /// <summary>
    /// アンカーを外す対象に加える（子の部品も含む）.
    /// </summary>
    public void Add(GameObject target)
    {
        if (target != null && !targets.Contains(target))
        {
            targets.Add(target);
        }
    }

    /// <summary>
    /// 対象のアンカーを覚えてから外す.
    /// </summary>
    public void UnsetAll()
    {
        foreach (var target in targets)
        {
            if (target == null)
            {
                continue;
            }
            foreach (var rect in target.GetComponentsInChildren<UIRect>(true))
            {
                storedAnchors.Add(new StoredAnchor
                {
                    rect = rect,
                    left = rect.leftAnchor.target,
                    right = rect.rightAnchor.target,
                    bottom = rect.bottomAnchor.target,
                    top = rect.topAnchor.target,
                });
                rect.SetAnchor((GameObject)null);
            }
        }
    }

    /// <summary>
    /// 外したアンカーを元に戻し、対象を忘れる.
    /// </summary>
    public void SetAll()
    {
        foreach (var stored in storedAnchors)
        {
            if (stored.rect == null)
            {
                continue;
            }
            stored.rect.leftAnchor.target = stored.left;
            stored.rect.rightAnchor.target = stored.right;
            stored.rect.bottomAnchor.target = stored.bottom;
            stored.rect.topAnchor.target = stored.top;
        }
        storedAnchors.Clear();
        targets.Clear();
    }
}
