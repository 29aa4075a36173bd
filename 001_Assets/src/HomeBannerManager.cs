/*
 * Home-screen banner carousel that uses each gacha's home banner image and hides its background
 * when there are no banners.
 */
using API;
using UnityEngine;

public class HomeBannerManager : GachaBannerManager
{
	protected override string PrefabPath => "MyPage/Prefabs/HomeBanner";

	protected override string GetBannerPath(GachaInterface gachaInterface)
	{
		return gachaInterface.HomeBannerPath;
	}

	public new void Prepare()
	{
		base.Prepare();
		// banners is filled synchronously, before the fetch completes, so the count is already
		// final here.
		base.transform.Find("Bg").gameObject.SetActive(banners.Count != 0);
	}
}
