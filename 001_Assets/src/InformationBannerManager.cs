/*
 * Information-popup carousel: gacha banners first, then the extra banners passed to Append, each
 * with a row of page dots. Append must be called before Prepare, because banner creation reads the
 * stored list. Clicking an extra banner either opens its URL after a confirmation or shows a popup
 * page, depending on its command type.
 */
using System.Collections.Generic;
using API;
using UnityEngine;

public class InformationBannerManager : GachaBannerManager
{
	private enum CommandType
	{
		/// <summary>
		/// Numeric values match InformationBannerResponse.CommandType. Any other value makes a
		/// click do nothing.
		/// </summary>
		Browser = 1,
		WhatsNew,
		Event
	}

	private const float PAGE_POINT_DISTANCE_X = 30f;

	protected InformationPopup popup;

	private List<InformationBannerResponse> appends;

	protected override string PrefabPath => "MyPage/Prefabs/Banner";

	public void Append(List<InformationBannerResponse> appends)
	{
		this.appends = appends;
	}

	public void Prepare(InformationPopup popup)
	{
		Prepare();
		this.popup = popup;
		// Page dots are built after the base Prepare, because their count comes from the finished
		// banners list.
		PreparePagePoints();
	}

	protected override string GetBannerPath(GachaInterface gachaInterface)
	{
		return gachaInterface.InformationBannerPath;
	}

	protected override void PrepareBannersWillFetch(GameObject bannerPrefab)
	{
		base.PrepareBannersWillFetch(bannerPrefab);
		for (int i = 0; i < appends.Count; i++)
		{
			InformationBannerResponse response = appends[i];
			GameObject gameObject = Object.Instantiate(bannerPrefab);
			gameObject.transform.SetParent(CenterOnChild.transform, false);
			banners.Add(gameObject.transform);
			SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(GachaInterface.GetInformationBannerPath(response.BannerId));
			gameObject.GetComponent<UIButton>().SetOnClick(delegate
			{
				switch ((CommandType)response.CommandType)
				{
				case CommandType.Browser:
					// The popup's browser is hidden while the confirmation is shown, and Always
					// restores it whether the user accepts or cancels.
					popup.HideBrowser();
					Popup.Instance.Confirm($"ブラウザで{response.Name}を開きます。よろしいですか？").Done(delegate
					{
						Application.OpenURL(response.Command);
						// Calls OnClick, which closes the popup, only once the URL has been
						// opened.
						OnClick();
					}).Always(delegate
					{
						popup.ShowBrowser();
					});
					break;
				case CommandType.WhatsNew:
					popup.Show(InformationPopup.PageType.WhatsNew, response.Command);
					break;
				case CommandType.Event:
					popup.Show(InformationPopup.PageType.Event, response.Command);
					break;
				}
			});
		}
	}

	protected override void PrepareBannersFetched()
	{
		base.PrepareBannersFetched();
		for (int i = 0; i < appends.Count; i++)
		{
			InformationBannerResponse response = appends[i];
			// Extra banners come after all gacha banners, so their indexes are offset by the gacha
			// count.
			banners[i + gachaInterfaces.Count].GetComponent<UI2DSprite>().sprite2D = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite(GachaInterface.GetInformationBannerPath(response.BannerId));
		}
	}

	private void PreparePagePoints()
	{
		pagePoints = new List<UISprite>();
		foreach (Transform item in pagePointRoot)
		{
			Object.Destroy(item.gameObject);
		}
		if (banners.Count != 0)
		{
			GameObject original = Resources.Load<GameObject>("MyPage/Prefabs/PagePoint");
			for (int i = 0; i < banners.Count; i++)
			{
				GameObject gameObject = Object.Instantiate(original);
				gameObject.transform.SetParent(pagePointRoot, false);
				// Centres the dots around 0, 30 units apart. For 3 banners they sit at -30, 0 and
				// 30.
				gameObject.transform.localPosition = new Vector2((float)(i * 30) - (float)(banners.Count - 1) * 30f / 2f, 0f);
				pagePoints.Add(gameObject.GetComponent<UISprite>());
			}
			// The first dot starts highlighted, because the carousel opens on banner 0.
			pagePoints[0].spriteName = "carousel01";
		}
	}

	protected override void OnChangedPage(int pageId)
	{
		for (int i = 0; i < pagePoints.Count; i++)
		{
			pagePoints[i].spriteName = ((pageId != i) ? "carousel00" : "carousel01");
		}
	}

	protected override void OnClick()
	{
		popup.Close();
	}
}
