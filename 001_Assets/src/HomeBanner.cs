/*
 * Shows the home screen banners for one configured location. Banners are taken from the user's
 * banner list, kept when the base check passes and their home location matches, and sorted by
 * SortOrder. The location also picks the prefab and the image path.
 */
using System;
using System.Collections.Generic;
using UniLinq;
using UnityEngine;

/// <summary>
/// ホームバナー表示管理
/// </summary>
public class HomeBanner : BannerManager
{
	[SerializeField]
	/// <summary>配置場所</summary>
	public Banner.Location location;

	protected override string PrefabPath {
		get {
			// 縦幅が違うプレハブを分ける
			string fileName;
			switch (location) {
				case Banner.Location.Primary:
					fileName = "HomePrimaryBanner";
					break;
				case Banner.Location.Quest:
					fileName = "HomeQuestBanner";
					break;
				default:
					fileName = "HomeBanner";
					break;
			}

			return string.Format("MyPage/Prefabs/{0}", fileName);
		}
	}

	/// <summary>
	/// バナー画像のパスを返す
	/// </summary>
	protected override string GetBannerPath(Banner banner)
	{
		// Only the quest location uses the quest image; every other location uses the home image.
		string path = location == Banner.Location.Quest
			? banner.HomeQuestBannerPath
			: banner.HomeBannerPath;
		return path;
	}


	/// <summary>
	/// 初期化
	/// </summary>
	public override void Prepare()
	{
		// サポート詳細から遷移した際にバグるので全てが渡ってから
		// 配置場所判定を行うようにする
		// baseで継承元のメソッドを読みにいくと、大元のバナー設置場所判定も使えるようになる
		base.Prepare();

		// The optional Bg child is shown only when at least one banner was placed.
		Transform hasBg = transform.Find ("Bg");
		if (hasBg != null) {
			hasBg.gameObject.SetActive (banners.Count == 0 ? false : true);
		}
	}

	protected override bool Enable(Banner banner)
	{
		return base.Enable(banner) && banner.HomeLocation == location;
	}

	protected override List<Banner> EnableBanners
	{
		get
		{
			var banners = SingletonMonoBehaviour<UserService>.Instance.Banners
				.Where(banner => Enable(banner))
				.OrderBy(banner => banner.SortOrder)
				.ToList();

			// When the quest location has nothing enabled, the default quest banner is added by id
			// even though it did not pass Enable.
			if (location == Banner.Location.Quest && banners.Count <= 0)
			{
				var defaultQuestBanner = SingletonMonoBehaviour<UserService>.Instance.Banners.Find(b => b.Id == Banner.QUEST_DEFAULT_BANNER_ID);
				if (defaultQuestBanner != null)
				{
					banners.Add(defaultQuestBanner);
				}
			}

			// The purchase login bonus banner is dropped while that item cannot be bought.
			if (!SingletonMonoBehaviour<UserService>.Instance.BuyablePurchaseLoginBonusItem)
			{
				var purchaseLoginBonusItemBanner = banners.FirstOrDefault(banner => banner.Id == Banner.PURCHASE_LOGIN_BONUS_ITEM_BANNER_ID);
				if (purchaseLoginBonusItemBanner != null)
				{
					banners.Remove(purchaseLoginBonusItemBanner);
				}
			}

			return banners;
		}
	}
}
