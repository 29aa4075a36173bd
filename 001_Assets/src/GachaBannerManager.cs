/*
 * Builds a carousel of clickable gacha banners on top of the scrolling base class. Prepare resets
 * the scroll state, loads the gacha list, then clears the centering grid and adds one prefab
 * instance per gacha. Sprite paths are queued before a single fetch, and sprites, banner spacing
 * and the prepared flag are set only when that fetch completes. Subclasses choose the prefab and
 * sprite path, and may add banners or react to clicks.
 */
using System.Collections.Generic;
using API;
using UniRx;
using UnityEngine;

public abstract class GachaBannerManager : InfiniteBannerManager
{
	protected List<GachaInterface> gachaInterfaces;

	protected virtual string PrefabPath { get; set; }

	/// <summary>
	/// Order matters: the base sets up the scroll panel first, and the gacha list must exist before
	/// banners are built from it.
	/// </summary>
	public void Prepare()
	{
		base.Prepare();
		PrepareGachInterfaces();
		PrepareBanners();
	}

	protected void PrepareGachInterfaces()
	{
		gachaInterfaces = GachaUtil.PrepareGachaInterfaces(true);
	}

	private void PrepareBanners()
	{
		banners = new List<Transform>();
		foreach (Transform item in CenterOnChild.transform)
		{
			Object.Destroy(item.gameObject);
		}
		GameObject prefab = Resources.Load<GameObject>(PrefabPath);
		PrepareBannersWillFetch(prefab);
		CenterOnChild.GetComponent<UIGrid>().Reposition();
		// Each banner path was queued with WillFetch, so one fetch loads them all; until it
		// completes isPrepared stays false and the base Update does nothing.
		SingletonMonoBehaviour<ResourceService>.Instance.Fetch().Done(delegate
		{
			PrepareBannersFetched();
			// Spacing is read from the first two laid-out banners; with fewer, distance 0 makes
			// the current-page lookups return 0.
			if (banners.Count > 1)
			{
				distance = Vector2.Distance(banners[1].localPosition, banners[0].localPosition);
			}
			else
			{
				distance = 0f;
			}
			isPrepared = true;
		});
	}

	protected virtual void PrepareBannersWillFetch(GameObject bannerPrefab)
	{
		for (int i = 0; i < gachaInterfaces.Count; i++)
		{
			GameObject gameObject = Object.Instantiate(bannerPrefab);
			gameObject.transform.SetParent(CenterOnChild.transform, false);
			banners.Add(gameObject.transform);
			SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(GetBannerPath(gachaInterfaces[i]));
			gameObject.GetComponent<UIButton>().SetOnClick(delegate
			{
				if (!(UIButton.current == null))
				{
					// Banners were added in gachaInterfaces order, so the index found here is also
					// the gacha index; -1 means the button is not in the list.
					int tabId = banners.IndexOf(UIButton.current.transform);
					if (tabId >= 0)
					{
						CallCategoryPage page = Page.manager.ShowCallCategoryPage();
						// The category page is prepared only after navigation to the root page
						// emits.
						Page.GoToRootPage(page).Subscribe(delegate
						{
							page.Prepare(gachaInterfaces[tabId].Master.Id);
						});
						OnClick();
					}
				}
			});
		}
	}

	protected virtual void PrepareBannersFetched()
	{
		// Banner i still belongs to gacha i, since subclasses append their extra banners after the
		// gacha ones.
		gachaInterfaces.ForEachWithIndex(delegate(GachaInterface gachaInterface, int index)
		{
			banners[index].GetComponent<UI2DSprite>().sprite2D = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite(GetBannerPath(gachaInterface));
		});
	}

	protected virtual void OnClick()
	{
	}

	protected abstract string GetBannerPath(GachaInterface gachaInterface);
}
