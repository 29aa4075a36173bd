/*
 * Keeps the icons of one player's sphere list in step with a fixed row of anchors. Prepare draws
 * the list once and redraws it each time PlayerSphere reports a change; the subscription ends with
 * this object. Each redraw destroys icons whose sphere left the list, then reuses or creates one
 * icon per sphere id and updates its state. It then assigns spheres in list order to anchors and
 * blanks the anchors past the end. PopSphereIcon takes an icon out of the pool without destroying
 * it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UniRx;

/// <summary>
/// スフィアのリスト
/// </summary>
public class SphereIconList : MonoBehaviour
{
	[SerializeField] GameObject iconPrefab;
	[SerializeField] Transform iconParentTransform;

	[SerializeField] SphereIconAnchor[] iconAnchors;

	/// <summary>
	/// The pool of live icons; lookups match by SphereId and return the first hit.
	/// </summary>
	public List<SphereIcon> sphereIconList;

	public SphereStore SphereStore { get; private set; }
	public PlayerSphere PlayerSphere { get; private set; }

	/// <summary>
	/// 初期化
	/// </summary>
	public void Prepare(SphereStore store, PlayerSphere playerSphere)
	{
		SphereStore = store;
		PlayerSphere = playerSphere;

		UpdateIconList(PlayerSphere.SphereList);

		// スフィアの指し方が変わったからIconListも更新
		PlayerSphere.OnUpdateSphereListAsObservable().Subscribe(_ => {
			UpdateIconList(PlayerSphere.SphereList);
		})
		.AddTo(this);
	}

	public void Disable()
	{
		gameObject.SetActive(false);

		SphereStore = null;
		PlayerSphere = null;
	}

	/// <summary>
	/// SphereIconを探す
	/// </summary>
	/// <returns>The or create sphere icon.</returns>
	/// <param name="sphereId">Sphere identifier.</param>
	public SphereIcon FindIcon(int sphereId)
	{
		for (var i = 0; i < sphereIconList.Count; i++) {
			if (sphereIconList[i].SphereId == sphereId) {
				return sphereIconList[i];
			}
		}
		return null;
	}

	public SphereIcon FindOrCreateIcon(Sphere sphere)
	{
		// An icon belongs to a sphere id, so a sphere that shifts in the list keeps its icon and
		// tweens to the new anchor.
		var foundIcon = FindIcon(sphere.Id);
		if (foundIcon == null) {
			foundIcon = PrepareSphereIcon(sphere);
			sphereIconList.Add(foundIcon);
		}

		return foundIcon;
	}

	/// <summary>
	/// SphereIconを探す
	/// </summary>
	/// <returns>The by.</returns>
	/// <param name="index">Index.</param>
	public SphereIcon FindByIndex(int index)
	{
		// Matches the icon's target slot, not where it currently sits; null if none.
		return sphereIconList.Find((SphereIcon sphereIcon) => {
			return sphereIcon.PositionIndex == index;
		});
	}

	/// <summary>
	/// 指定インデックスのアンカーを取得
	/// </summary>
	/// <returns>The icon anchor transform.</returns>
	/// <param name="index">Index.</param>
	public Transform FindIconAnchorTransform(int index)
	{
		// No range check: index must lie within iconAnchors.
		return iconAnchors[index].transform;
	}

	/// <summary>
	/// IconPool内もAnchor横も全部取る
	/// </summary>
	public void Clear()
	{
		CleanupIconAnchors();
		ClearIcons();
	}

	public void UpdateIconList(List<Sphere> sphereList)
	{
		// Stale icons are removed before slots are filled.
		CleanupIcons(sphereList);

		// Only as many spheres as anchors are handled: with 5 anchors and 7 spheres, spheres 5 and
		// 6 get no slot and no new icon.
		for (var i = 0; i < iconAnchors.Length; i++) {
			if (i < sphereList.Count) {
				var sphere = sphereList[i];
				var icon = FindOrCreateIcon(sphere);
				// The state is updated before SetIcon because the anchor reads it to enable its
				// button.
				icon.UpdateState(sphere);
				iconAnchors[i].SetIcon(icon);
			} else {
				iconAnchors[i].SetBlank();
			}
		}
	}

	/// <summary>
	/// スフィアを入れておくプールのクリア
	/// </summary>
	public void ClearIcons()
	{
		for (var i = 0; i < sphereIconList.Count; i++) {
			Destroy(sphereIconList[i].gameObject);
			sphereIconList[i] = null;
		}
		sphereIconList.Clear();
	}

	/// <summary>
	/// スフィアを入れておくプールからオブジェクトが空ならば削除する
	/// </summary>
	public void CleanupIcons(IEnumerable<Sphere> sphereList) {
		// ToDictionary throws on a repeated id, so the list must hold unique sphere ids.
		var sphereMap = sphereList.ToDictionary(s => s.Id);

		for (var i = 0; i < sphereIconList.Count; i++) {
			var sphereIcon = sphereIconList[i];

			if (!sphereMap.ContainsKey(sphereIcon.SphereId)) {
				// Deactivated first so it disappears now; Destroy only takes effect at the end of
				// the frame.
				sphereIcon.gameObject.SetActive(false);
				Destroy(sphereIcon.gameObject);
				// Nulled in place so indices stay valid during the loop; RemoveAll compacts
				// afterwards.
				sphereIconList[i] = null;
			}
		}

		sphereIconList.RemoveAll(s => s == null);
	}

	/// <summary>
	/// スフィアアイコンのアンカーに入っているスフィアアイコンをクリア(Destroyはしない)
	/// </summary>
	public void CleanupIconAnchors()
	{
		foreach (var anchor in iconAnchors) {
			anchor.SetBlank();
		}
	}

	/// <summary>
	/// スフィアIDに紐づくIconを返し、リストからは削除
	/// </summary>
	public SphereIcon PopSphereIcon(int sphereId)
	{
		for (var i = 0; i < sphereIconList.Count; i++) {
			var sphere = sphereIconList[i];
			if (sphere.SphereId == sphereId) {
				// The caller owns the returned icon; it is not destroyed here.
				sphereIconList.RemoveAt(i);
				return sphere;
			}
		}

		return null;
	}

	/// <summary>
	/// SphereIconを起動後演出用で起動
	/// </summary>
	/// <returns>The sphere icon.</returns>
	/// <param name="sphere">Sphere.</param>
	SphereIcon PrepareSphereIcon(Sphere sphere)
	{
		var icon = InstantiateSphereIcon();
		icon.Prepare(sphere);

		return icon;
	}

	/// <summary>
	/// SphereIconのインスタンスの生成
	/// </summary>
	SphereIcon InstantiateSphereIcon()
	{
		var go = GameObject.Instantiate(iconPrefab);
		// Passing false keeps the prefab's local position, rotation and scale under the new
		// parent.
		go.transform.SetParent(iconParentTransform, false);

		return go.GetComponent<SphereIcon>();
	}
}
