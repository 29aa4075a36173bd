using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 画面のアンカーを一時的に外して覚えておき、あとで戻す
/// (アンカーで位置が決まる部品をスライドで動かす間に使う)
/// </summary>
public class AnchorStorage
{
	private class StoredAnchor
	{
		public UIRect rect;
		public Transform left;
		public Transform right;
		public Transform bottom;
		public Transform top;
	}

	private static AnchorStorage instance;

	private readonly List<GameObject> targets = new List<GameObject>();
	private readonly List<StoredAnchor> storedAnchors = new List<StoredAnchor>();

	public static AnchorStorage Instance
	{
		get { return instance ?? (instance = new AnchorStorage()); }
	}

	/// <summary>
	/// アンカーを外す対象に加える(子のアンカーも含む)
	/// </summary>
	public void Add(GameObject target)
	{
		if (target != null && !targets.Contains(target)) {
			targets.Add(target);
		}
	}

	/// <summary>
	/// 対象のアンカーを覚えて外す
	/// </summary>
	public void UnsetAll()
	{
		foreach (var target in targets) {
			if (target == null) {
				continue;
			}
			foreach (var rect in target.GetComponentsInChildren<UIRect>(true)) {
				storedAnchors.Add(new StoredAnchor {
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
	/// 外したアンカーを戻し、対象を空にする
	/// </summary>
	public void SetAll()
	{
		foreach (var stored in storedAnchors) {
			if (stored.rect == null) {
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
