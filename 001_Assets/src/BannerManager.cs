using System.Collections.Generic;
using UniLinq;
using UnityEngine;

/// <summary>
/// バナー表示管理の基底
/// 掲載中のバナーをプレハブから並べ、画像を読み込み、押されたらバナーの遷移を行う
/// </summary>
public abstract class BannerManager : InfiniteBannerManager
{
	/// <summary>並べているバナー(bannersと同じ順)</summary>
	protected List<Banner> bannerList = new List<Banner>();

	protected abstract string PrefabPath { get; }

	/// <summary>
	/// バナー画像のパスを返す
	/// </summary>
	protected abstract string GetBannerPath(Banner banner);

	/// <summary>
	/// 初期化
	/// </summary>
	public new virtual void Prepare()
	{
		base.Prepare();
		PrepareBanners();
	}

	/// <summary>
	/// バナー表示の検査
	/// </summary>
	protected virtual bool Enable(Banner banner)
	{
		return banner.Enable;
	}

	protected virtual List<Banner> EnableBanners
	{
		get {
			return SingletonMonoBehaviour<UserService>.Instance.Banners
				.Where(banner => Enable(banner))
				.OrderBy(banner => banner.SortOrder)
				.ToList();
		}
	}

	/// <summary>
	/// バナーごとの追加設定
	/// </summary>
	protected virtual void SetOption(Banner banner)
	{
	}

	/// <summary>
	/// バナーが押された後
	/// </summary>
	protected virtual void OnClick()
	{
	}

	private void PrepareBanners()
	{
		banners = new List<Transform>();
		foreach (Transform child in CenterOnChild.transform) {
			Destroy(child.gameObject);
		}

		bannerList = EnableBanners;
		var prefab = Resources.Load<GameObject>(PrefabPath);
		var resourceService = SingletonMonoBehaviour<ResourceService>.Instance;
		foreach (var banner in bannerList) {
			var bannerObject = Instantiate(prefab) as GameObject;
			bannerObject.transform.SetParent(CenterOnChild.transform, false);
			banners.Add(bannerObject.transform);
			SetOption(banner);
			resourceService.WillFetch(GetBannerPath(banner));

			var target = banner;
			bannerObject.GetComponent<UIButton>().SetOnClick(() => {
				target.SetClick();
				OnClick();
			});
		}
		CenterOnChild.GetComponent<UIGrid>().Reposition();

		resourceService.Fetch().Done(() => {
			for (int i = 0; i < bannerList.Count && i < banners.Count; i++) {
				if (banners[i] == null) {
					continue;
				}
				banners[i].GetComponent<UI2DSprite>().sprite2D = resourceService.LoadSprite(GetBannerPath(bannerList[i]));
			}
			distance = banners.Count > 1 ? Vector2.Distance(banners[1].localPosition, banners[0].localPosition) : 0f;
			isPrepared = true;
		});
	}
}
