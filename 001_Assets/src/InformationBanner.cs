/*
 * Shows banners flagged for the information popup, attaching that popup to each banner and closing
 * it on click. Prepare stores the popup before running the base preparation, then rebuilds the
 * page points that OnChangedPage highlights.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// お知らせバナー表示管理
/// </summary>
public class InformationBanner : BannerManager
{
	protected InformationPopup popup;

	/// <summary>
	/// バナー表示の検査
	/// </summary>
	/// <returns><c>true</c>, if banner was enabled, <c>false</c> otherwise.</returns>
	/// <param name="banner">Banner.</param>
	protected override bool Enable(Banner banner) {
		// Only banners with the Information flag set pass, on top of the base check.
		return base.Enable(banner) && banner.Information;
	}

	public void Prepare(InformationPopup popup)
	{
		this.popup = popup;

		base.Prepare();
		PreparePagePoints();
	}

	protected override string PrefabPath { get { return "MyPage/Prefabs/Banner"; } }

	/// <summary>
	/// バナー画像のパスを返す
	/// </summary>
	protected override string GetBannerPath(Banner banner)
	{
		return banner.InformationBannerPath;
	}

	protected override void SetOption(Banner banner)
	{
		banner.popup = popup;
	}

	private const float PAGE_POINT_DISTANCE_X = 30.0f;

	private void PreparePagePoints()
	{
		pagePoints = new List<UISprite>();

		// キャッシュして配っているタイプは上から消しておく
		foreach (Transform child in pagePointRoot) {
			Destroy (child.gameObject);
		}

		if (banners.Count == 0) {
			return;
		}

		GameObject pagePointPrefab = Resources.Load<GameObject>("MyPage/Prefabs/PagePoint");
		for (int i = 0; i < banners.Count; i++)
		{
			GameObject pagePoint = Instantiate(pagePointPrefab) as GameObject;
			pagePoint.transform.SetParent(pagePointRoot, false);
			// Points are spaced 30 apart and centered on zero, so three banners sit at -30, 0 and
			// 30.
			pagePoint.transform.localPosition = new Vector2(i * PAGE_POINT_DISTANCE_X - (banners.Count - 1) * PAGE_POINT_DISTANCE_X / 2,  0);
			pagePoints.Add(pagePoint.GetComponent<UISprite>());
		}

		// The first point starts highlighted; with no banners, the method has already returned
		// before this line.
		pagePoints[0].spriteName = "carousel01";
	}

	protected override void OnChangedPage(int pageId)
	{
		for (int i = 0; i < pagePoints.Count; i++)
		{
			// pageId is treated as a zero-based index into the points.
			pagePoints[i].spriteName = pageId == i ? "carousel01" : "carousel00";
		}
	}

	protected override void OnClick()
	{
		this.popup.Close();
	}
}
